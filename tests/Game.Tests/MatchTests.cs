/*
 * Match is the shared driver for single-player tests. Start writes a saved profile into
 * PlayerPrefs, boots the game, walks the menus to the chosen mode and returns the running
 * BaseGameMode. The other helpers then act on that instance's players through their rigidbodies,
 * or read the UI by object name. Start also sends the console to a fresh StringWriter that
 * AssertNoErrors scans later, so a test must call Start before AssertNoErrors. MatchTests covers
 * each mode's rules, the revival offers after the last death, and the result screen with its
 * best-score bookkeeping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Game.Scripts;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Item;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.Player.Computer;
using Assets.Game.Scripts.Player.Person;
using Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A single-player match started the way a player starts it: the logo, UIStart, Play, the mode picked with the
    /// arrows of UIClassicMode, Start; then driven with the host's commands and waits.</summary>
    public static class Match
    {
        /// <summary>Right-arrow presses from the default mode (Endless) in UIClassicMode.</summary>
        public const int Endless = 0, Occupy = 1, Destroy = 2, Collection = 3;

        static StringWriter _log;

        /// <summary>Boots with a saved profile (tutorial done, one game played, unless edit says otherwise), no ad, a fixed
        /// random seed, and starts the mode; the match is running when this returns.</summary>
        public static BaseGameMode Start(int mode, Action<GameLocalData> edit = null)
        {
            TestSetup.Fresh();
            Services.AdService.Reset();
            // A fixed seed makes the game's use of UnityEngine.Random repeat from run to run.
            UnityEngine.Random.InitState(1);
            _log = new StringWriter();
            // Console output is redirected for the rest of the process. Each Start replaces the
            // writer, so AssertNoErrors sees only the log written since the latest Start.
            Console.SetOut(_log);
            GameLocalData saved = new GameLocalData();
            saved.guid = 3;
            saved.games = 1;
            // edit runs after these defaults, so a test can undo them: guid = 0 brings back the
            // tutorial and games = 0 brings back the first-game gold box.
            if (edit != null) edit(saved);
            // The profile is written before Host.Boot, so the booted game loads it from the
            // "_data" key.
            PlayerPrefs.SetString("_data", JsonUtility.ToJson(saved));
            Host.Boot();
            // The waits give the logo time to pass and the mode screen time to open. The assert on
            // but_Play fails early if UIStart is not up after 5 s.
            Host.Wait(5f);
            Assert.True(Host.Press("but_Play"));
            Host.Wait(1f);
            // Endless is the default, so mode is the number of right-arrow presses; Collection = 3
            // presses three times.
            for (int i = 0; i < mode; i++) Host.Press("but_RightArrow");
            Host.Press("but_StartGame");
            Host.Wait(4f);
            Assert.Equal(GameFlow.RunGame, BaseGameMode.Instance.flow);
            return BaseGameMode.Instance;
        }

        /// <summary>The game's log since Start has no error and no exception.</summary>
        public static void AssertNoErrors()
        {
            // Only the text "Error: " is searched for, so an error logged in any other form
            // passes.
            Assert.DoesNotContain("Error: ", _log.ToString());
        }

        public static GameLocalData Data
        {
            get { return GameLocalDataHelper.Instance.data; }
        }

        public static Person Person
        {
            get { return BaseGameMode.Instance.person; }
        }

        /// <summary>
        /// Keeps the Computer entries of BaseGameMode.Instance.players in the players' order,
        /// leaving out the person.
        /// </summary>
        public static List<Computer> Computers()
        {
            List<Computer> list = new List<Computer>();
            foreach (PlayerObject p in BaseGameMode.Instance.players)
                if (p is Computer) list.Add((Computer)p);
            return list;
        }

        /// <summary>Stops every computer's driving (its own pause), so only the test moves cars.</summary>
        public static void HoldComputers()
        {
            foreach (Computer c in Computers()) c.Pause();
        }

        /// <summary>Holds the computers and takes the bombs and flying stones off the map, so nothing but the test moves cars.</summary>
        public static void Calm()
        {
            HoldComputers();
            // GameObject.Find finds only active objects. Destroy takes effect at the end of the
            // frame, after which no new bombs or stones come from these managers.
            UnityEngine.Object.Destroy(GameObject.Find("BombManager"));
            UnityEngine.Object.Destroy(GameObject.Find("FlyManager"));
        }

        public static Rigidbody Body(PlayerObject p)
        {
            return p.controller.myRigidbody;
        }

        /// <summary>Puts the car at pos, facing yaw, at rest.</summary>
        public static void Place(PlayerObject p, Vector3 pos, float yaw = 0f)
        {
            // Sets the rigidbody rather than the transform, and clears both velocities so the car
            // carries no earlier motion into the new spot.
            Rigidbody rb = Body(p);
            rb.position = pos;
            rb.rotation = Quaternion.Euler(0f, yaw, 0f);
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }

        /// <summary>Drops the car into the Boundary trigger under the map, where it dies.</summary>
        public static void Kill(PlayerObject p)
        {
            // Keeps x and z and drops the car to y = -12, so a car at (3, 0.1, 5) goes to (3, -12,
            // 5). The single Host.Step lets the trigger act, which the tests that check flow right
            // after Kill rely on.
            Vector3 at = Body(p).position;
            Place(p, new Vector3(at.x, -12f, at.z));
            Host.Step();
        }

        public static string Label(string name)
        {
            GameObject go = Host.Find(name);
            // Returns null when no object has that name, so a test can compare an absent label
            // against null.
            return go == null ? null : go.GetComponent<UILabel>().text;
        }

        public static bool Shown(string name)
        {
            return Host.Find(name) != null;
        }

        public static int Hearts()
        {
            // Counts the shown heart sprites 0 to 2, so the result is always between 0 and 3,
            // whatever the life count.
            int n = 0;
            for (int i = 0; i < 3; i++)
                if (Shown("spr_Hearts_" + i)) n++;
            return n;
        }

        /// <summary>Active objects carrying T.</summary>
        public static List<T> All<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                // Inactive objects are skipped. GetComponent takes one T per object, so an object
                // with two gives only one entry.
                T t = go.activeInHierarchy ? go.GetComponent<T>() : null;
                if (t != null) list.Add(t);
            }
            return list;
        }

        /// <summary>Runs frames until the condition holds (true) or the time is up (false).</summary>
        public static bool Until(Func<bool> condition, float seconds)
        {
            // Steps one frame per check. With seconds = 6 and a FrameTime of 0.02 that is 300
            // frames, followed by one last check that decides the result.
            for (int i = 0; i < seconds / Host.FrameTime; i++)
            {
                if (condition()) return true;
                Host.Step();
            }
            return condition();
        }
    }

    public class MatchTests
    {
        // ---------------------------------------------------------------- one per mode

        [Fact]
        public void EndlessHasThreeLivesAndRefillsWithStrongerComputersAsTheScoreRises()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.HoldComputers();
            Assert.Equal(3, Match.Hearts());
            Assert.Equal(1, m.lifeAdditional);
            Assert.False(Match.Shown("lab_Time"));
            Assert.False(m.mapManager.gems.activeSelf);

            Match.Kill(Match.Person);
            Host.Wait(3f);
            Assert.Equal(2, Match.Hearts());
            Assert.True(Match.Person.gameObject.activeSelf);

            // At score 40 the dead computer's place is taken later: right after the kill there are
            // still 3 players, and after 2.5 s there are 4. The newest car, players[3], has the
            // mass of AIModels[1].
            m.SetScore(40);
            Match.Kill(m.players[1]);
            Assert.Equal(3, m.players.Count);
            Host.Wait(2.5f);
            Assert.Equal(4, m.players.Count);
            Assert.Equal(GlobalRes.Instance.AIModels[1].mass, m.players[3].normalMass);
            Match.AssertNoErrors();
        }

        [Fact]
        public void DestroyFillsTheArenaRespawnsThePersonAndEndsWhenTheClockRunsOut()
        {
            BaseGameMode m = Match.Start(Match.Destroy);
            Host.Wait(1.5f);
            Assert.InRange(m.players.Count, 8, 9);
            Assert.Equal(0, Match.Hearts());

            Match.Kill(Match.Person);
            Host.Wait(3f);
            Assert.True(Match.Person.gameObject.activeSelf);
            Assert.Equal(-1, m.life);
            int left = ((DestroyMode)m).countdown;
            Assert.InRange(left, 113, 116);
            // The clock shows minutes and seconds. With 115 left the label is "01:" + 55 =
            // "01:55", and the range 113 to 116 keeps the seconds part at two digits.
            Assert.Equal("01:" + (left - 60), Match.Label("lab_Time"));

            Host.Wait(left + 0.5f);
            Assert.Equal(0, ((DestroyMode)m).countdown);
            Assert.Equal(GameFlow.EndGame, m.flow);
            Host.Wait(1.5f);
            Assert.Equal(m.score.ToString(), Match.Label("UIResult/lab_Score"));
            Match.AssertNoErrors();
        }

        [Fact]
        public void CollectionScoresGemsWithOneLifeAndEndsAfterTwoMinutes()
        {
            BaseGameMode m = Match.Start(Match.Collection);
            Match.Calm();
            Assert.Equal(1, Match.Hearts());
            Assert.True(m.mapManager.gems.activeSelf);
            Assert.False(m.mapManager.flag.activeSelf);

            Gem gem = Match.All<Gem>()[0];
            Vector3 at = gem.transform.position;
            // Uses the gem's x and z but the ground height of 0.1 that every Place in these tests
            // uses.
            Match.Place(Match.Person, new Vector3(at.x, 0.1f, at.z));
            Host.Wait(1f);
            Assert.Equal(1, m.score);
            Assert.Equal("1", Match.Label("UIGame/lab_Score"));
            Assert.False(gem.gemRenderer.activeSelf);

            Host.Wait(120f);
            Assert.Equal(0, ((CollectionMode)m).countdown);
            Assert.Equal(GameFlow.EndGame, m.flow);
            Host.Wait(1.5f);
            // The gem came back every 6 to 18 s under the waiting car.
            Assert.InRange(m.score, 6, 20);
            Assert.Equal(m.score.ToString(), Match.Label("UIResult/lab_Score"));
            Match.AssertNoErrors();
        }

        [Fact]
        public void OccupyIsWonByHoldingTheFlagAndKeepsTheBestTime()
        {
            BaseGameMode m = Match.Start(Match.Occupy);
            // Every computer targets the person, which is checked before the computers are held.
            foreach (Computer c in Match.Computers()) Assert.Same(Match.Person, c.GetTarget());
            Match.HoldComputers();
            Assert.False(m.mapManager.gems.activeSelf);
            Flag flag = m.mapManager.flag.GetComponent<Flag>();

            Vector3 at = flag.transform.position;
            Match.Place(Match.Person, new Vector3(at.x, 0.1f, at.z));
            // After 10.5 s on the flag it is still New. 4.5 s later, 15 s in all, the occupation
            // has succeeded.
            Host.Wait(10.5f);
            Assert.Equal(FlagState.New, flag.state);
            Host.Wait(4.5f);

            Assert.True(((OccupyMode)m).isSuccessOccupy);
            Assert.Equal(m.gameTime, Match.Data.bestTimeOccupyMode);
            // The result time is "00:" plus two-digit seconds, so a gameTime of 15 gives "00:15".
            Assert.Equal("00:" + m.gameTime.ToString("00"), Match.Label("UIResult/lab_Time"));
            Assert.Equal("NEW BEST", Match.Label("lab_NewBestScore_Title"));
            Match.AssertNoErrors();
        }

        // ---------------------------------------------------------------- job 28: death with no lives left

        [Fact]
        public void LastDeathOffersTheAdRevivalWhenAnAdIsThere()
        {
            BaseGameMode m = Match.Start(Match.Collection);
            Match.HoldComputers();
            // Makes an ad available, so the last death offers UIAdsResurrection instead of the
            // gold offer.
            Services.AdService.SetAd(1004, 1);
            Match.Kill(Match.Person);
            Host.Wait(0.5f);
            Assert.True(m.isPause);
            Assert.Equal("WATCH VIDEO RESURRECT", Match.Label("UIAdsResurrection/lab_Tips"));

            Host.Execute("press but_VideoAd");
            Host.Wait(3f);
            Assert.False(Match.Shown("UIAdsResurrection"));
            Assert.Equal(1, m.life);
            Assert.Equal(0, m.lifeAdditional);
            Assert.Equal(1, Match.Hearts());
            Assert.True(Match.Person.gameObject.activeSelf);
            Assert.Equal(GameFlow.RunGame, m.flow);
        }

        [Fact]
        public void WithoutAnAdTheRevivalCostsHundredGoldElseTheMatchEnds()
        {
            // Gold enough: UIGoldResurrection, confirmed, takes 100 and saves.
            BaseGameMode m = Match.Start(Match.Collection, d => d.gold = 150);
            // Start reset the ad service and no ad is set here, so the last death offers gold
            // instead of a video.
            Match.Kill(Match.Person);
            Host.Wait(0.5f);
            Assert.Equal("100 GOLD RESURRECT", Match.Label("UIGoldResurrection/lab_Tips"));
            Host.Execute("press but_Confirm");
            Host.Wait(2.5f);
            Assert.Equal(50, Match.Data.gold);
            // The 100 taken is already in the saved "_data" before the match ends.
            Assert.Contains("\"gold\":50", PlayerPrefs.GetString("_data"));
            Assert.Equal(1, m.life);
            Assert.True(Match.Person.gameObject.activeSelf);

            // The revival is spent: the next death ends the match.
            Match.Kill(Match.Person);
            // No wait is needed, because the frame stepped inside Kill is enough for the match to
            // end.
            Assert.Equal(GameFlow.EndGame, m.flow);

            // Gold enough but the offer's countdown runs out: the match ends.
            m = Match.Start(Match.Collection, d => d.gold = 150);
            Match.Kill(Match.Person);
            // Nothing is pressed. Within 6 s of frames the offer's countdown ends the match, and
            // no gold is taken.
            Assert.True(Match.Until(() => m.flow == GameFlow.EndGame, 6f));
            Assert.Equal(150, Match.Data.gold);

            // Too little gold: no offer, the match ends.
            m = Match.Start(Match.Collection, d => d.gold = 99);
            Match.Kill(Match.Person);
            // With 99, one short of the price, the match ends on the death itself, and the result
            // screen follows 1.5 s later.
            Assert.Equal(GameFlow.EndGame, m.flow);
            Assert.False(Match.Shown("UIGoldResurrection"));
            Host.Wait(1.5f);
            Assert.True(Match.Shown("UIResult"));
        }

        // ---------------------------------------------------------------- the end

        [Fact]
        public void FirstGameOpensTheGoldBoxThenTheResultWithANewBestSavedAndExitsToTheMenu()
        {
            BaseGameMode m = Match.Start(Match.Endless, d => d.games = 0);
            Match.HoldComputers();
            Computer c = Match.Computers()[0];
            // Credits the computer's coming death to the person, so killing the computer scores 1.
            c.SetLastCollisionPlayer(Match.Person, 3f);
            Match.Kill(c);
            Host.Wait(1.5f);
            Assert.Equal(1, m.score);
            // Three deaths of the person end this Endless match. Because games was 0, the gold box
            // comes before the result.
            for (int i = 0; i < 3; i++)
            {
                Match.Kill(Match.Person);
                Host.Wait(3f);
            }
            Assert.Equal(GameFlow.EndGame, m.flow);

            Assert.Equal("+300", Match.Label("UIGoldBox/lab_GetGold"));
            Host.Execute("press but_Open");
            Host.Wait(2f);
            Assert.Equal("301", Match.Label("UIGoldBox/lab_Gold"));
            Host.Execute("press but_Continue");

            Assert.Equal("1", Match.Label("UIResult/lab_Score"));
            // BEST shows the previous best of 0, while the new best of 1 is saved along with games
            // raised from 0 to 1.
            Assert.Equal("BEST 0", Match.Label("UIResult/lab_BestScore"));
            Assert.Equal("NEW BEST", Match.Label("lab_NewBestScore_Title"));
            Assert.Contains("\"bestScore\":1,", PlayerPrefs.GetString("_data"));
            Assert.Contains("\"games\":1,", PlayerPrefs.GetString("_data"));

            Host.Execute("press but_Exit");
            Host.Wait(4f);
            Assert.True(Match.Shown("UIStart"));
            Assert.Equal("301", Match.Label("UIStart/lab_Gold"));
            Assert.Equal(Assets.Game.Scripts.Map.CameraActiveMode.RotateAround, BaseGameMode.Instance.mapManager.cameraManager.mode);
        }

        [Fact]
        public void AScoreThatOnlyTiesTheBestIsNoNewBest()
        {
            BaseGameMode m = Match.Start(Match.Destroy, d => d.bestScoreDestroyMode = 1);
            // Best 1 and score 1: an equal score is not a better one, so there is no NEW BEST
            // title and the saved best stays 1.
            m.SetScore(1);
            Assert.Equal("BEST 1", Match.Label("gam_BestScore/lab_BestScore"));
            m.EndGame();
            Host.Wait(1.5f);

            Assert.Equal("1", Match.Label("UIResult/lab_Score"));
            Assert.False(Match.Shown("lab_NewBestScore_Title"));
            Assert.Equal(1, Match.Data.bestScoreDestroyMode);
        }

        [Fact]
        public void AnOccupyMatchLostKeepsNoTime()
        {
            BaseGameMode m = Match.Start(Match.Occupy, d => d.bestTimeOccupyMode = 50);
            // Without the extra life, three deaths end the Occupy match before the flag is held.
            m.SetLifeAdditional(0);
            for (int i = 0; i < 3; i++)
            {
                Match.Kill(Match.Person);
                Host.Wait(3f);
            }

            Assert.False(((OccupyMode)m).isSuccessOccupy);
            Assert.Equal("", Match.Label("UIResult/lab_Time"));
            Assert.Equal(50, Match.Data.bestTimeOccupyMode);
        }
    }
}
