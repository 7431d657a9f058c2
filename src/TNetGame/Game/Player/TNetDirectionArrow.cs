/*
 * Shows the direction arrow only while the game is unpaused and the player is on the ground.
 * SetTNetPlayer must be called first: it stores the player, parents this transform to the car
 * controller's transform and resets local scale, position and rotation.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player
{
    [AddComponentMenu("Game/TNetGame/Game/Player/TNetDirectionArrow")]
    public class TNetDirectionArrow : ExtensionMonoBehaviour
    {
        public GameObject   arrow;

        public TNetPlayer   tnetPlayer;

        protected void Update()
        {
            // Until SetTNetPlayer runs, Update does nothing and the arrow keeps its current active
            // state.
            if (tnetPlayer == null) return;

            if (!TNetGameManager.IsPause() && tnetPlayer.isOnTheGround)
            {
                arrow.SetActive(true);
            }
            else
            {
                arrow.SetActive(false);
            }
        }

        public void SetTNetPlayer(TNetPlayer tnetPlayer)
        {
            this.tnetPlayer = tnetPlayer;
            myTransform.SetParent(tnetPlayer.controller.myTransform);
            myTransform.localScale = Vector3.one;
            myTransform.localPosition = Vector3.zero;
            myTransform.localRotation = Quaternion.identity;
        }
    }
}
