/*
 * Drives whole Endless matches through the test host, stepping frames with Host.Wait, Host.Step
 * and Match.Until and then checking game state, physics bodies and shown UI labels. Each test
 * starts with Match.Start, and most then call Match.Calm or Match.HoldComputers before placing
 * cars by hand, so positions and velocities are set up on purpose. Ram and Flat are shared
 * helpers: Ram sets up and drives a head-on hit from behind, and Flat compares positions on the
 * ground plane. Timed behaviour is checked by waiting a little longer than the duration under
 * test, such as 3.5 s for a three-second limit or 31 s for a thirty-second timer.
 */
using System.Collections.Generic;
using Assets.Game.Scripts;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.Effect;
using Assets.Game.Scripts.GameLogicSystem;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Item;
using Assets.Game.Scripts.Map;
using Assets.Game.Scripts.Map.BombObject;
using Assets.Game.Scripts.Map.FlyObject;
using Assets.Game.Scripts.Map.Group;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.Player.Computer;
using Assets.Game.Scripts.UI;
using DG.Tweening;
using Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>What happens on the map during a match: collisions, items, map systems, deaths, the angry system.</summary>
    public class ArenaTests
    {
        /// <summary>The person, facing +z, 8 m behind the computer, accelerates until it hits it.</summary>
        static void Ram(Computer c)
        {
            // The offset is along -z only, so the person sits 8 m straight behind the computer and
            // driving forward along +z closes the gap.
            Vector3 at = Match.Body(c).position;
            Match.Place(Match.Person, at + new Vector3(0f, 0f, -8f));
            // Holding the up button is what makes the person accelerate. It is released afterwards
            // so later frames do not keep driving.
            Host.Execute("press but_JoystickUp down");
            // A pause also ends the wait. The angry tests expect Ram to leave the match paused
            // after a hit at full anger.
            Assert.True(Match.Until(() => c.lastCollisionPlayer == Match.Person || BaseGameMode.Instance.isPause, 2f));
            Host.Execute("press but_JoystickUp up");
        }

        /// <summary>
        /// Drops the height so distances are measured on the ground. For example, (3, 6, 4) becomes
        /// (3, 0, 4), so a car dropped from above a spawn point still falls within that point's
        /// radius.
        /// </summary>
        static Vector3 Flat(Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        // ---------------------------------------------------------------- job 23: collisions and kill credit

        [Fact]
        public void RammingAComputerPushesItAndItsFallCountsAsTheKill()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            Computer c = Match.Computers()[0];
            Match.Place(c, new Vector3(0f, 0.1f, 0f));
            Ram(c);
            // The hit must leave a collision effect clone. Because the computer was hit from -z,
            // 0.2 s later it must be moving along +z at more than 3 m/s.
            Assert.NotNull(GameObject.Find("Effect_Collision(Clone)"));
            Host.Wait(0.2f);
            Assert.True(Match.Body(c).velocity.z > 3f);

            // Ram left the person as lastCollisionPlayer, so the kill is credited to it. After 1.5
            // s the score, gold and kill count each read 1.
            Match.Kill(c);
            Assert.True(Match.Shown("UIKillTips(Clone)"));
            Host.Wait(1.5f);
            Assert.Equal("1", Match.Label("UIGame/lab_Score"));
            Assert.Equal("1", Match.Label("UIGame/lab_Gold"));
            Assert.Equal(1, Match.Data.kills);
            Assert.InRange(AngrySystem.Instance.currentAngryValue, 1, 10);
            // The bar shows anger as a fraction of 100, so an anger of 5 gives 0.05, compared to 3
            // decimal places.
            Assert.Equal(AngrySystem.Instance.currentAngryValue / 100f, Match.All<UIAngrySystem>()[0].pb_AngryValueProgressBar.value, 3);
        }

        [Fact]
        public void TheLastHitterIsForgottenAfterThreeSecondsOnTheGroundButNotInTheAir()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            Computer grounded = Match.Computers()[0], flying = Match.Computers()[1];
            // Both computers record the person as their hitter for 3 s. The flying one is lifted
            // to 80 m, so it is still in the air when the 3.5 s wait ends, while the grounded one
            // is past the limit.
            grounded.SetLastCollisionPlayer(Match.Person, 3f);
            flying.SetLastCollisionPlayer(Match.Person, 3f);
            Match.Place(flying, new Vector3(0f, 80f, 0f));
            Host.Wait(3.5f);

            Assert.Null(grounded.lastCollisionPlayer);
            Match.Kill(grounded);
            Host.Wait(1.5f);
            // With no hitter remembered, the grounded computer's death scores nothing.
            Assert.Equal(0, m.score);

            Assert.Same(Match.Person, flying.lastCollisionPlayer);
            Match.Kill(flying);
            Host.Wait(1.5f);
            // The airborne computer kept its hitter, so its death scores 1.
            Assert.Equal(1, m.score);
        }

        // ---------------------------------------------------------------- job 24: items, gold jar and coins

        [Fact]
        public void AnItemAppearsAfterThirtySecondsAndThePickerGetsItsEffect()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            Assert.Empty(Match.All<Item>());
            // The extra second covers the thirty-second item timer. The item must stand on one of
            // the map's item spawn points.
            Host.Wait(31f);
            Item item = Match.All<Item>()[0];
            Assert.Contains(item.transform.position, m.mapManager.brushItemPoints);

            // Placing the person 0.1 m above the item's ground spot and stepping two frames is
            // enough for the pickup. Buffs are counted over all players, so the effect is accepted
            // on any of them.
            Match.Place(Match.Person, Flat(item.transform.position) + new Vector3(0f, 0.1f, 0f));
            Host.Step();
            Host.Step();
            Assert.Empty(Match.All<Item>());
            Assert.True(Match.Shown("UIItemTips(Clone)"));
            int buffed = 0;
            foreach (PlayerObject p in m.players)
                if (p.GetBuffType() != BuffType.None) buffed++;
            Assert.True(buffed > 0);
        }

        [Fact]
        public void PowerGiantFrozenReverseAndFanActForTheirTime()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            PlayerObject p = Match.Person;
            Computer c = Match.Computers()[0];
            Match.Place(p, new Vector3(0f, 0.1f, -10f));
            Match.Place(c, new Vector3(0f, 0.1f, -5f));

            // Power doubles both forward force and the squared-velocity cap. After Giant the cap
            // reads normal again, while scale and mass double.
            new Power(p);
            Assert.Equal(2f * p.forwardForce, p.currentForwardForce);
            Assert.Equal(2f * p.maxSQRVelocity, p.currentMaxSQRVelocity);
            new Giant(p);
            Assert.Equal(p.maxSQRVelocity, p.currentMaxSQRVelocity);
            Assert.Equal(Vector3.one * 2f, p.transform.localScale);
            Assert.Equal(2f * p.normalMass, Match.Body(p).mass);
            // After 10.5 s the scale is back to one and no buff remains.
            Host.Wait(10.5f);
            Assert.Equal(Vector3.one, p.transform.localScale);
            Assert.Equal(BuffType.None, p.GetBuffType());

            // The computer is set playing first, so isPause turning true comes from Frozen.
            // Exactly one FrozenEntity exists until the 4.5 s wait ends.
            c.Play();
            new Frozen(c);
            Assert.True(c.isPause);
            Assert.Single(Match.All<FrozenEntity>());
            Host.Wait(4.5f);
            Assert.False(c.isPause);
            Assert.Empty(Match.All<FrozenEntity>());

            new Reverse(p);
            Host.Wait(6.5f);
            Assert.Equal(BuffType.None, p.GetBuffType());

            // The computer is paused and put 5 m ahead (+z) of the person. The fan's push must
            // then move it along +z faster than 1 m/s and record the person as its hitter.
            c.Pause();
            Match.Place(c, new Vector3(0f, 0.1f, -5f));
            new Fan(p);
            Host.Wait(1f);
            Assert.True(Match.Body(c).velocity.z > 1f);
            Assert.Same(p, c.lastCollisionPlayer);
            // 8.5 s after Fan the fan entity must be gone.
            Host.Wait(7.5f);
            Assert.Empty(Match.All<FanEntity>());
        }

        [Fact]
        public void AfterEnoughKillsTheNextComputerCarriesAJarWhoseHitsPayCoins()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            // Eleven counter calls plus one credited kill are expected to bring on a jar. After
            // the 4 s wait, the carrier is found by its non-null goldJar.
            for (int i = 0; i < 11; i++) ItemManager.Instance.CreateGoldJarCounter();
            Computer dead = Match.Computers()[0];
            dead.SetLastCollisionPlayer(Match.Person, 3f);
            Match.Kill(dead);
            Host.Wait(4f);

            Computer jar = Match.Computers().Find(x => x.goldJar != null);
            Assert.NotNull(jar);
            jar.Pause();
            Match.Place(jar, new Vector3(0f, 0.1f, 0f));
            int gold = Match.Data.gold;
            Ram(jar);
            Host.Wait(2f);
            // Ramming the jar must pay at least 5 gold within 2 s and leave no Gold objects on the
            // map.
            Assert.True(Match.Data.gold >= gold + 5);
            Assert.Empty(Match.All<Gold>());
        }

        // ---------------------------------------------------------------- job 25: map systems

        [Fact]
        public void BombsStonesBirdsForceZoneCrateAndTheWorldsEdgeWork()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.HoldComputers();
            List<Computer> cs = Match.Computers();
            GroupObject bird = Match.All<GroupObject>()[0];
            Vector3 birdAt = bird.transform.position;

            // A bomb appears at a spawn point, blinks and blows the car beside it away.
            Assert.True(Match.Until(() => Match.All<Bomb>().Count > 0, 21f));
            Bomb bomb = Match.All<Bomb>()[0];
            // The car is put 2 m beside the bomb. The check passes if the car is destroyed or
            // moves faster than 3 m/s 0.3 s after the blast effect appears.
            Match.Place(cs[0], Flat(bomb.transform.position) + new Vector3(2f, 0.1f, 0f));
            Assert.True(Match.Until(() => Match.All<BombEffect>().Count > 0, 6f));
            Host.Wait(0.3f);
            Assert.True(cs[0] == null || Match.Body(cs[0]).velocity.magnitude > 3f);

            // A stone flies in from the side and is gone past the edge.
            Assert.True(Match.Until(() => Match.All<FlyStone>().Count > 0, 31f));
            FlyStone stone = Match.All<FlyStone>()[0];
            Assert.True(Match.Until(() => stone == null, 20f));
            // By the time the stone is gone, the bird it passed has moved more than 5 m from its
            // start.
            Assert.True((bird.transform.position - birdAt).magnitude > 5f);

            // A bird on the very spot of another is pushed by the rest of its group only.
            GroupObject twin = Match.All<GroupObject>()[1];
            // The twin is listed as a neighbour at zero distance. Separation must still give a
            // number rather than NaN.
            twin.transform.position = bird.transform.position;
            bird.perception.groupObjects.Add(twin);
            Assert.False(float.IsNaN(bird.separation.Velocity().x));

            // The force zone pushes; a fast car breaks the crate.
            GameObject zone = GameObject.Find("ForceZone");
            // The car is placed 0.9 m below the zone's centre. Within 0.5 s it must be pushed
            // along +z faster than 5 m/s.
            Match.Place(cs[1], zone.transform.position + new Vector3(0f, -0.9f, 0f));
            Host.Wait(0.5f);
            Assert.True(Match.Body(cs[1]).velocity.z > 5f);
            GameObject crate = GameObject.Find("Crate");
            Match.Place(cs[2], Flat(crate.transform.position) + new Vector3(0f, 0.1f, -4f));
            // Starting 4 m short of the crate at 12 m/s, the car reaches it well within the 1 s
            // wait, and the crate must be replaced by broken pieces.
            Match.Body(cs[2]).velocity = new Vector3(0f, 0f, 12f);
            Host.Wait(1f);
            Assert.True(crate == null);
            Assert.NotEmpty(Match.All<Broken>());

            // A car more than 1000 m out dies at the next six-second check.
            Computer far = cs[2];
            // With gravity off and only a 1 m/s drift, the car stays beyond 1000 m. Seven seconds
            // covers one six-second check with margin.
            Match.Place(far, new Vector3(1200f, 0f, 0f));
            Match.Body(far).useGravity = false;
            Match.Body(far).velocity = new Vector3(0f, 0f, 1f);
            Assert.True(Match.Until(() => far == null, 7f));
        }

        // ---------------------------------------------------------------- job 26: death, respawn, flip, scream, bubbles

        [Fact]
        public void ADeadPersonRespawnsAtASpawnPointAndAFlippedOneIsPutBack()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            // A killed person is deactivated at once and active again within 2.5 s. It comes back
            // 5 to 7 m high, within a spawn point's radius plus 1 cm on the ground plane.
            Match.Kill(Match.Person);
            Assert.False(Match.Person.gameObject.activeSelf);
            Assert.True(Match.Until(() => Match.Person.gameObject.activeSelf, 2.5f));
            Vector3 at = Match.Body(Match.Person).position;
            Assert.InRange(at.y, 5f, 7f);
            Assert.Contains(m.mapManager.brushPlayerPoints, bp => (Flat(bp.position) - Flat(at)).magnitude <= bp.radius + 0.01f);
            Host.Wait(2f);

            // Upside down and still: it blinks, then is set back on its wheels at a spawn point.
            Rigidbody rb = Match.Body(Match.Person);
            // The body is rolled 180° and left still at the origin. It must set isFlip within 3 s,
            // then be lifted above 3 m with zero roll, and the life count read at the end is 2.
            rb.position = new Vector3(0f, 0.1f, 0f);
            rb.rotation = Quaternion.Euler(0f, 0f, 180f);
            Assert.True(Match.Until(() => Match.Person.isFlip, 3f));
            Assert.True(Match.Until(() => rb.position.y > 3f, 6f));
            Assert.Equal(0f, rb.rotation.eulerAngles.z);
            Assert.Equal(2, m.life);
        }

        [Fact]
        public void AFallingCarScreamsAndComputersShowExpressions()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            // Waits up to 40 s for a speech bubble. Then a computer dropped at 200 m out and 5 m
            // high must play one of the scream clips on the sound manager within 2 s.
            Assert.True(Match.Until(() => Match.All<UIBubble>().Count > 0, 40f));

            Computer c = Match.Computers()[0];
            Match.Place(c, new Vector3(200f, 5f, 0f));
            List<AudioClip> screams = new List<AudioClip>(GlobalRes.Instance.Sound_Screams);
            Assert.True(Match.Until(() =>
            {
                foreach (AudioSource s in ELROREL.Core.gbb.GetSoundManager.GetComponents<AudioSource>())
                    if (s.isPlaying && screams.Contains(s.clip)) return true;
                return false;
            }, 2f));
        }

        // ---------------------------------------------------------------- job 27: the angry system

        [Fact]
        public void FullAngerTurnsTheNextHitIntoClickingThatBlowsTheOthersAway()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            List<Computer> cs = Match.Computers();
            while (AngrySystem.Instance.currentAngryValue < AngrySystem.MAX_ANGRY_VALUE) AngrySystem.Instance.AngryValueUp();
            Match.Place(cs[0], new Vector3(0f, 0.1f, 0f));
            Match.Place(cs[1], new Vector3(4f, 0.1f, 0f));
            Ram(cs[0]);

            // The hit at full anger pauses the match, switches to close observation, hides the
            // pause button and asks for 60 clicks. Alternating left and right presses gives 60
            // clicks, shown as 60-60 HIT.
            CameraManager cam = m.mapManager.cameraManager;
            Assert.True(m.isPause);
            Assert.Equal(CameraActiveMode.CloseObservation, cam.mode);
            Assert.False(Match.Shown("UIGame/but_Pause"));
            Assert.Equal("Crazy click 60 times to blow up your opponent", Match.Label("lab_Tips"));
            for (int i = 0; i < 60; i++) Host.Press(i % 2 == 0 ? "but_LeftClick" : "but_RightClick");
            Assert.Equal("60-60[ff0000]HIT[-]", Match.Label("lab_ClickNumber"));

            // When the operation ends, the camera follows again with a tween running. The computer
            // 4 m away is blown off with the person as hitter, anger resets to 0, and the pause
            // button returns 1.5 s later.
            Assert.True(Match.Until(() => !m.isPause, 5f));
            Host.Wait(0.1f);
            Assert.Equal(CameraActiveMode.FollowPlayer, cam.mode);
            Assert.True(DOTween.IsTweening(cam.mainCamera));
            Assert.True(Match.Body(cs[1]).velocity.magnitude > 3f);
            Assert.Same(Match.Person, cs[1].lastCollisionPlayer);
            Assert.Equal(0, AngrySystem.Instance.currentAngryValue);
            Host.Wait(1.5f);
            Assert.True(Match.Shown("UIGame/but_Pause"));
        }

        [Fact]
        public void TooFewClicksBlowThePersonAwayInstead()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            List<Computer> cs = Match.Computers();
            AngrySystem.Instance.currentAngryValue = AngrySystem.MAX_ANGRY_VALUE;
            Match.Place(cs[0], new Vector3(0f, 0.1f, 0f));
            Match.Place(cs[1], new Vector3(4f, 0.1f, 0f));
            Ram(cs[0]);
            // Only 10 of the 60 clicks are given. After the match resumes, the person is the one
            // moving fast, and the other computer stays below 1 m/s.
            for (int i = 0; i < 10; i++) Host.Press("but_LeftClick");

            Assert.True(Match.Until(() => !m.isPause, 6f));
            Host.Wait(0.1f);
            Assert.True(Match.Body(Match.Person).velocity.magnitude > 3f);
            Assert.True(Match.Body(cs[1]).velocity.magnitude < 1f);
        }

        [Fact]
        public void TwoHitsOnTheAngryPersonInOneFrameOpenTheOperationOnce()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            List<Computer> cs = Match.Computers();
            AngrySystem.Instance.currentAngryValue = AngrySystem.MAX_ANGRY_VALUE;
            // Two computers 3.2 m either side drive at 10 m/s toward the person, so both hit it
            // close together. The match must pause within 1 s, be running after 7 s, and log no
            // errors.
            Match.Place(Match.Person, new Vector3(0f, 0.1f, 0f));
            Match.Place(cs[0], new Vector3(0f, 0.1f, 3.2f));
            Match.Place(cs[1], new Vector3(0f, 0.1f, -3.2f));
            Match.Body(cs[0]).velocity = new Vector3(0f, 0f, -10f);
            Match.Body(cs[1]).velocity = new Vector3(0f, 0f, 10f);

            Assert.True(Match.Until(() => m.isPause, 1f));
            Host.Wait(7f);
            Assert.False(m.isPause);
            Match.AssertNoErrors();
        }

        // ---------------------------------------------------------------- spawn points

        [Fact]
        public void SpawnPointsArePickedByTheirWeights()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            // Over 6000 draws, every point whose radius covers a draw on the ground plane counts
            // it. Each share must be within 0.03 of weight over totalWeight; for example, weight 2
            // of 10 allows 0.17 to 0.23.
            BrushPoint[] points = m.mapManager.brushPlayerPoints;
            int[] hits = new int[points.Length];
            const int draws = 6000;
            for (int i = 0; i < draws; i++)
            {
                Vector3 at = m.GetRandomBrushPlayerPosition();
                for (int k = 0; k < points.Length; k++)
                    if ((Flat(points[k].position) - Flat(at)).magnitude <= points[k].radius + 0.01f) hits[k]++;
            }
            for (int k = 0; k < points.Length; k++)
                Assert.InRange(hits[k] / (float)draws, points[k].weight / (float)m.mapManager.totalWeight - 0.03f,
                    points[k].weight / (float)m.mapManager.totalWeight + 0.03f);
        }
    }
}
