/*
 * Trigger collider on a player's car that decides when the car counts as grounded and when it dies
 * at the map boundary. Enter, Stay and Exit share one rule: touching anything tagged Ground,
 * Player or MapObject sets isOnTheGround, and leaving such a collider clears it. The owning
 * PlayerObject is found lazily through the collider's attached rigidbody and then cached.
 */
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Map;
using UnityEngine;

namespace Assets.Game.Scripts.Player {
    [AddComponentMenu("Game/Player/TriggerPoint")]
    [RequireComponent(typeof(Collider))]
    public class TriggerPoint : MonoBehaviour {
        private PlayerObject _playerObject;
        
        public PlayerObject playerObject {
            get {
                if (_playerObject == null) {
                    _playerObject = GetComponent<Collider>().attachedRigidbody.GetComponent<PlayerObject>();
                }
                return _playerObject;
            }
        }

        /// <summary>
        /// Touching the boundary shows the boundary's effect when it has a TriggerCollision, then
        /// runs OnDeath before the game mode handles the death.
        /// </summary>
        private void OnTriggerEnter(Collider col) {
            if (col.CompareTag("Boundary")) {
                // 地图边界
                TriggerCollision boundary = col.GetComponent<TriggerCollision>();
                if (boundary != null) {
                    boundary.CreateEffect(playerObject.controller);
                }
                playerObject.OnDeath();
                BaseGameMode.Instance.DiePlayer(playerObject);
            } else if (!playerObject.isOnTheGround) {
                if (col.CompareTag("Ground") || col.CompareTag("Player") || col.CompareTag("MapObject")) {
                    playerObject.isOnTheGround = true;
                    // Landing while falling faster than 4 units per second spawns the impact
                    // effect and sound. Only the change from airborne to grounded counts.
                    if (playerObject.controller.myRigidbody.velocity.y < -4f) {
                        Instantiate(GlobalRes.Instance.Effect_HitGround, playerObject.controller.myRigidbody.position, Quaternion.identity);
                        ELROREL.Core.gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_HitGround, ELROREL.Core.gbb.GetRandomPitch(), 1f);
                    }
                }
            }
        }

        /// <summary>
        /// Stay grounds the car again when leaving one collider cleared the flag while another
        /// collider is still touched.
        /// </summary>
        private void OnTriggerStay(Collider col) {
            if (!playerObject.isOnTheGround) {
                if (col.CompareTag("Ground") || col.CompareTag("Player") || col.CompareTag("MapObject")) {
                    playerObject.isOnTheGround = true;
                }
            }
        }

        /// <summary>
        /// Leaving any one grounding collider clears the flag even if others still touch it. The
        /// next Stay sets it again.
        /// </summary>
        private void OnTriggerExit(Collider col) {
            if (playerObject.isOnTheGround) {
                if (col.CompareTag("Ground") || col.CompareTag("Player") || col.CompareTag("MapObject")) {
                    playerObject.isOnTheGround = false;
                }
            }
        }
    }
}
