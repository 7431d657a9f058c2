/*
 * Base for AI steering actions. Tick advances one step and returns true once the action is
 * finished, and Dispose releases it. Each action holds the Computer whose rigidbody it moves.
 */
using System;
using UnityEngine;

namespace Assets.Game.Scripts.Player.Computer.Action
{
    public abstract class ActionBase
    {
        protected Computer computer;

        public abstract bool Tick(float deltaTime);
        public abstract void Dispose();

        public ActionBase(Computer computer)
        {
            this.computer = computer;
        }
    }
}
