/*
 * Floating text tip shown over a networked player. Reset sets its text, colour and parent, places
 * it at the player's rigidbody projected into UI space through the main camera, and starts the
 * tween. FixedUpdate keeps it over the player, and when the tween finishes the tip destroys
 * itself.
 */
using Assets.Game.Scripts.TNetGame;
using Assets.Game.Scripts.TNetGame.Game.Player;
using UnityEngine;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI.TNetGame
{
    [AddComponentMenu("Game/UI/TNetGame/UITNetBuffTips")]
    public class UITNetBuffTips : UIBase
    {
        public UIPlayTween playTween;
        public UILabel lab_Tips;
        public TNetPlayer tnetPlayer;

        public override void Init()
        {
            // Each Reset restarts the tween from its beginning.
            playTween.resetOnPlay = true;
            playTween.onFinished.Add(new EventDelegate(onPlayTweenFinishedHandler));
        }

        public override void Reset()
        {
        }

        public void Reset(string text,Color color, Transform parent, TNetPlayer tnetPlayer)
        {
            lab_Tips.text = text;
            lab_Tips.color = color;
            myTransform.parent = parent;
            myTransform.localScale = Vector3.one;
            myTransform.position = UIManager.WorldPositionToUIPosition(tnetPlayer.controller.myRigidbody.position, TNetGameManager.MainCamera);
            this.tnetPlayer = tnetPlayer;
            playTween.Play(true);
        }

        public override void Dispose()
        {
            playTween.onFinished.Clear();
        }

        /// <summary>
        /// Follows the player's rigidbody each physics step; a null tnetPlayer leaves the tip where
        /// it is.
        /// </summary>
        protected void FixedUpdate()
        {
            if (tnetPlayer != null)
            {
                myTransform.position = UIManager.WorldPositionToUIPosition(tnetPlayer.controller.myRigidbody.position, TNetGameManager.MainCamera);
            }
        }

        private void onPlayTweenFinishedHandler()
        {
            Destroy(myGameObject);
        }
    }
}
