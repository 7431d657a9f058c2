/*
 * Tracks a player's ground contact and boundary crossings from trigger events on a collider whose
 * attached rigidbody carries the TNetPlayer. Enter, Stay and Exit share one rule: only the owning
 * client changes the grounded flag, while landing effects and sounds play on every client. Exit
 * clears the flag, and Stay sets it again on the next physics step if another Ground, Player or
 * MapObject collider still overlaps.
 */
using Assets.Game.Scripts.Map;
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player
{
    /// <summary>
    /// 用于检测碰撞事件
    /// <para>必须与TNetPlayer同时挂载在Player身上</para>
    /// </summary>
    [RequireComponent(typeof(Collider))]
    [AddComponentMenu("Game/TNetGame/Game/Player/TNetTriggerPoint")]
    public class TNetTriggerPoint : ExtensionMonoBehaviour
    {
        private TNetPlayer _tnetPlayer;

        public TNetPlayer tnetPlayer
        {
            get
            {
                if (_tnetPlayer == null)
                {
                    // Found through the attached rigidbody, so the trigger collider may sit on a
                    // child object. The collider must have a rigidbody, and that rigidbody's
                    // object must carry the TNetPlayer.
                    _tnetPlayer = GetComponent<Collider>().attachedRigidbody.GetComponent<TNetPlayer>();
                }
                return _tnetPlayer;
            }
        }
  
        protected void OnTriggerEnter(Collider col)
        {
            if (col.CompareTag("Boundary"))
            {
                TriggerCollision triggerCollision = col.GetComponent<TriggerCollision>();
                // A boundary without a TriggerCollision component gets no effect, but the owner
                // still marks the player as out of the boundary.
                if (triggerCollision != null)
                {
                    triggerCollision.CreateEffect(tnetPlayer.controller);
                }
                if (tnetPlayer.IsMine())
                {
                    tnetPlayer.isOutTheBoundary = true;
                }
            }
            else if (!tnetPlayer.isOnTheGround)
            {
                if (col.CompareTag("Ground") || col.CompareTag("Player") || col.CompareTag("MapObject"))
                {
                    if (tnetPlayer.IsMine())
                    {
                        tnetPlayer.SetIsOnTheGround(true);
                    }
                    // A landing faster than 4 units per second downward spawns the impact effect
                    // and a randomly pitched sound. For example, a y velocity of -6 plays them,
                    // while -3 lands silently.
                    if (tnetPlayer.controller.myRigidbody.velocity.y < -4f)
                    {
                        Instantiate(GlobalRes.Instance.Effect_HitGround, tnetPlayer.controller.myRigidbody.position, Quaternion.identity);
                        ELROREL.Core.gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_HitGround, ELROREL.Core.gbb.GetRandomPitch(0.2f), 1f);
                    }
                }
            }
        }

        protected void OnTriggerStay(Collider col)
        {
            if (tnetPlayer.IsMine() && !tnetPlayer.isOnTheGround)
            {
                if (col.CompareTag("Ground") || col.CompareTag("Player") || col.CompareTag("MapObject"))
                {
                    tnetPlayer.SetIsOnTheGround(true);
                }
            }
        }

        protected void OnTriggerExit(Collider col) 
        {
            if (tnetPlayer.IsMine() && tnetPlayer.isOnTheGround)
            {
                if (col.CompareTag("Ground") || col.CompareTag("Player") || col.CompareTag("MapObject"))
                {
                    tnetPlayer.SetIsOnTheGround(false);
                }
            }
        }
    }
}
