using System.Collections.Generic;
using Assets.Game.Scripts;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Player.Computer;
using Assets.Game.Scripts.Player.Computer.State;
using Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AiTests
    {
        /// <summary>The states the computer goes through while the frames run.</summary>
        static HashSet<StateID> Watch(Computer c, float seconds)
        {
            HashSet<StateID> seen = new HashSet<StateID>();
            for (int i = 0; i < seconds / Host.FrameTime && c != null; i++)
            {
                seen.Add(c.fsmSystem.currentState.ID);
                Host.Step();
            }
            return seen;
        }

        [Fact]
        public void ComputersWaitThenChaseAndRamOverNavMeshPaths()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Place(Match.Person, new Vector3(0f, 0.1f, 0f));
            Computer c = Match.Computers()[0];
            HashSet<StateID> seen = Watch(c, 15f);

            Assert.Contains(StateID.Wait, seen);
            Assert.Contains(StateID.FindTarget, seen);
            Assert.Contains(StateID.CollisionTarget, seen);
        }

        [Fact]
        public void ComputersGoForItemsTurnInsaneUnderReverseAndDriveOutOfTroubles()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            Computer c = Match.Computers()[0];
            c.Play();
            c.isNeedDiscoveryItem = true;
            Match.Place(c, new Vector3(-10f, 0.1f, 0f), 90f);

            // An item on the map and no one to ram (the person is off the map): a computer that wants items goes for it.
            Computer.AllComputerTargetIsPerson = true;
            Match.Person.Release();
            GameObject item = Object.Instantiate(GlobalRes.Instance.Prefab_Item, new Vector3(5f, 1f, 0f), Quaternion.identity);
            c.fsmSystem.currentState = c.fsmSystem.GetState(StateID.Wait);
            Assert.True(Match.Until(() => c.fsmSystem.currentState.ID == StateID.FindItem, 6f));
            Assert.True(Match.Until(() => item == null, 6f));
            c.ReleaseBuff();

            // The next item lies off the map, so no complete path: the computer gives it up on its next step.
            item = Object.Instantiate(GlobalRes.Instance.Prefab_Item, new Vector3(200f, 1f, 0f), Quaternion.identity);
            c.fsmSystem.currentState = c.fsmSystem.GetState(StateID.Wait);
            c.PerformTransition(TransitionID.DiscoveryItem);
            c.FixedTick(Time.fixedDeltaTime);
            Assert.Equal(StateID.Wait, c.fsmSystem.currentState.ID);
            Object.Destroy(item);

            // Reverse: insane until it wears off.
            new Reverse(c);
            Assert.Equal(StateID.Insanity, c.fsmSystem.currentState.ID);
            Host.Wait(6.5f);
            Assert.Equal(StateID.Wait, c.fsmSystem.currentState.ID);

            // Standing off the main area (on top of a tall block): out of troubles, moving at random.
            GameObject block = new GameObject("Block");
            block.tag = "MapObject";
            block.transform.position = new Vector3(0f, 2.5f, 10f);
            block.AddComponent<BoxCollider>().size = new Vector3(10f, 5f, 10f);
            Match.Place(c, new Vector3(0f, 5.1f, 10f));
            c.fsmSystem.currentState = c.fsmSystem.GetState(StateID.Wait);
            Assert.Contains(StateID.OutTroubles, Watch(c, 5f));
        }
    }
}
