/*
 * Drives the AI through a list of waypoints in order. It runs one Seek per point and replaces it
 * with a new Seek for the next point each time the current one arrives. Tick returns true on the
 * step after the last point is reached, and Dispose releases whichever Seek is current.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Player.Computer.Action
{
    public class FollowPath : ActionBase
    {
        public float seekThreshold;
        public float angleThreshold;

        private int _index;
        private Vector3[] _paths;
        private Seek _seek;

        /// <summary>
        /// paths must contain at least one point, because the first Seek reads index 0 and an empty
        /// array throws here. The defaults are 5 degrees and 0.5 units.
        /// </summary>
        public FollowPath(Computer computer, Vector3[] paths, float angleThreshold = 5, float seekThreshold = 0.5f)
            : base(computer)
        {
            _paths = paths;
            _index = 0;
            this.angleThreshold = angleThreshold;
            this.seekThreshold = seekThreshold;
            _seek = new Seek(computer, _paths[_index], angleThreshold, seekThreshold);
        }

        public override bool Tick(float deltaTime)
        {
            if (_index < _paths.Length)
            {
                if (_seek.Tick(deltaTime))
                {
                    // After the final point the index equals the length. No new Seek is made, so
                    // the next Tick takes the finished branch.
                    _index++;
                    if (_index < _paths.Length)
                    {
                        if (_seek != null)
                        {
                            _seek.Dispose();
                        }
                        _seek = new Seek(computer, _paths[_index], angleThreshold, seekThreshold);
                    }
                }
            }
            else
            {
                // Reached only on the step after the final arrival, because the arrival step
                // itself returns false.
                return true;
            }

            return false;
        }

        public override void Dispose()
        {
            if (_seek != null)
            {
                _seek.Dispose();
            }
        }

    }
}
