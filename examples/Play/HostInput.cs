// The host's touch input: presses and typed text reach the game in a frame's Update, as NGUI's UICamera delivers them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// Runs the host's queued input in its Update. In the player a touch is handled in Update, after the frame's physics
    /// steps and before its end (where Destroy takes effect), so what a press destroys or creates is settled before the
    /// next physics step; delivering presses between frames would let one physics step see the objects half made.
    /// </summary>
    public class HostInput : MonoBehaviour
    {
        private readonly Queue<Action> _actions = new Queue<Action>();

        public void Enqueue(Action action)
        {
            _actions.Enqueue(action);
        }

        private void Update()
        {
            while (_actions.Count > 0) _actions.Dequeue()();
        }
    }
}
