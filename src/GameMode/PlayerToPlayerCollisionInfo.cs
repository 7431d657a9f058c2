/*
 * Pairs two players with the Collision each one reported, so both sides of one player-to-player
 * contact can be matched and stored together.
 */
using System;
using Assets.Game.Scripts.Player;
using UnityEngine;

namespace Assets.Game.Scripts.GameMode
{
    public class PlayerToPlayerCollisionInfo
    {
        public PlayerObject playerA;
        public PlayerObject playerB;

        public Collision collisionA;
        public Collision collisionB;

        public PlayerToPlayerCollisionInfo()
        {
        }

        /// <summary>
        /// A player that is neither playerA nor playerB is ignored. A second report for the same
        /// side overwrites the first.
        /// </summary>
        public void MergePlayerCollisionInfo(PlayerObject player, Collision collision)
        {
            if (player.Equals(playerA))
            {
                collisionA = collision;
            }
            else if (player.Equals(playerB))
            {
                collisionB = collision;
            }
        }

        /// <summary>
        /// The match ignores order: (a, b) and (b, a) both succeed. playerA and playerB must be set
        /// first, because Equals is called on them.
        /// </summary>
        public bool ContainsPlayers(PlayerObject a, PlayerObject b)
        {
            if ((playerA.Equals(a) && playerB.Equals(b)) || (playerA.Equals(b) && playerB.Equals(a)))
                return true;

            return false;
        }
    }
}
