/*
 * Checks that FSMSystem moves between FSMState objects only along each state's own transition map,
 * and that it calls Exit and Enter even when a transition leads back to the same state.
 */
using ELROREL.Core.Tool;
using Xunit;

namespace Game.Tests
{
    public class FsmTests
    {
        enum Go { Again, Away, Nowhere }
        enum Id { A, B }

        /// <summary>
        /// Counts its Enter and Exit calls, so the test can tell a reentry apart from no transition
        /// at all.
        /// </summary>
        class Counting : FSMState<Go, Id>
        {
            public int enters, exits;
            public Counting(Id id) { this.id = id; }
            public override void Enter() { enters++; }
            public override void Exit() { exits++; }
        }

        [Fact]
        public void TransitionsFollowTheStateMapAndReenterTheSameState()
        {
            Counting a = new Counting(Id.A), b = new Counting(Id.B);
            a.AddTransition(Go.Again, Id.A);
            a.AddTransition(Go.Away, Id.B);
            FSMSystem<Counting, Go, Id> fsm = new FSMSystem<Counting, Go, Id>();
            fsm.AddState(a);
            fsm.AddState(b);
            fsm.currentState = a;

            fsm.PerformTransition(Go.Again);
            Assert.Equal(2, a.enters);
            Assert.Equal(1, a.exits);

            // A has no entry for Nowhere, so the current state must stay A.
            fsm.PerformTransition(Go.Nowhere);
            Assert.Same(a, fsm.currentState);

            fsm.PerformTransition(Go.Away);
            Assert.Same(b, fsm.currentState);
            Assert.Equal(1, b.enters);
            Assert.Equal(2, a.exits);
        }
    }
}
