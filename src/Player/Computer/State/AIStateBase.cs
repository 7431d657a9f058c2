/*
 * Base for the AI's state-machine states. It gives each state the Computer whose rigidbody, target
 * and transitions the state drives.
 */
using UnityEngine;

using ELROREL.Core.Tool;

namespace Assets.Game.Scripts.Player.Computer.State
{
    public abstract class AIStateBase : FSMState<TransitionID, StateID>
    {
        public Computer computer;

        public AIStateBase(Computer computer)
        {
            this.computer = computer;
        }

    }
}
