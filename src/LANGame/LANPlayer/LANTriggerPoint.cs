/*
 * Turns trigger contacts on a player's collider into death and grounded state on the linked
 * LANPlayerObject. A Boundary-tagged collider kills the player, first letting any TriggerCollision
 * on it spawn its effects. Colliders tagged Ground, Player or MapObject set the grounded flag on
 * enter and stay, and clear it on exit. Only the enter path spawns the hit-ground effect, so a
 * landing shows it once while staying just re-asserts the flag.
 */
using UnityEngine;
using Assets.Game.Scripts;
using Assets.Game.Scripts.Map;

namespace Assets.Game.Scripts.LANGame.LANPlayer {
    /// <summary>
    /// 局域网玩家-触发点
    /// </summary>
    [RequireComponent(typeof(Collider))]
    [AddComponentMenu("Game/LANGame/LANPlayer/LANTriggerPoint")]
	public class LANTriggerPoint : MonoBehaviour {
        /// <summary>
        /// 玩家对象
        /// </summary>
        public LANPlayerObject playerObject;

        void OnTriggerEnter(Collider col) {
            //边界
            if (col.CompareTag("Boundary")) {
                TriggerCollision tc = col.GetComponent<TriggerCollision>();
                if (tc != null) {
                    tc.CreateEffect(playerObject.controller);
                }
                playerObject.Died();
            }
            else {
                //地面
                if (!playerObject.isOnTheGround) {
                    // Checked only while airborne, so entering a second ground collider while
                    // already grounded does not repeat the landing effect.
                    if (col.CompareTag("Ground") ||
                        col.CompareTag("Player")  ||
                        col.CompareTag("MapObject")) {
                        playerObject.SetIsOnTheGround(true);
                        playerObject.BuildHitGroundEffect();
                    }
                }
            }
        }

        void OnTriggerStay(Collider col) {
            //地面
            if (!playerObject.isOnTheGround) {
                if (col.CompareTag("Ground") ||
                    col.CompareTag("Player")  ||
                    col.CompareTag("MapObject")) {
                    playerObject.SetIsOnTheGround(true);
                }
            }
        }

        void OnTriggerExit(Collider col) {
            //地面
            if (playerObject.isOnTheGround) {
                if (col.CompareTag("Ground") ||
                    col.CompareTag("Player")  ||
                    col.CompareTag("MapObject")) {
                    // Any one tagged collider leaving clears the flag even if another still
                    // touches, and OnTriggerStay on the next physics step sets it again.
                    playerObject.SetIsOnTheGround(false);
                }
            }
        }        
	}
}
