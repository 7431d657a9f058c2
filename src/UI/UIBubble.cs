/*
 * Shows a random expression sprite above a player and removes it when its tween ends.
 * SetExpression attaches the bubble to the game UI, picks the sprite by type and starts the tween.
 * FixedUpdate keeps converting the player's rigidbody position to UI space through the main
 * camera, and the tween's finish destroys the object.
 */
using UnityEngine;
using ELROREL.Core.UI;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIBubble")]
    public class UIBubble : UIBase
    {
        [HideInInspector]
        public PlayerObject playerObject;

        public UIPlayTween playTween;
        public UISprite spr_Expression;
        
        
        public override void Init()
        {
            playTween.resetOnPlay = true;
            playTween.onFinished.Add(new EventDelegate(onUIPlayTweenFinished));
        }

        public override void Reset()
        {

        }

        public override void Dispose()
        {
            playTween.onFinished.Clear();
        }


        void FixedUpdate()
        {
            setFollow();
        }


        public void SetExpression(UIGame uiGame, PlayerObject player, ExpressionType type)
        {
            playerObject = player;
            // Parenting this way keeps world scale, so the local scale is set back to one. The
            // position is then set at once instead of waiting for the next FixedUpdate.
            myTransform.parent = uiGame.myTransform;
            myTransform.localScale = Vector3.one;
            setFollow();
            string[] arr = null;
            switch (type)
            {
                case ExpressionType.Bored:
                    arr = UIGame.BOREDS;
                    break;
                case ExpressionType.Angry:
                    arr = UIGame.ANGRES;
                    break;
                case ExpressionType.Panic:
                    arr = UIGame.PANICS;
                    break;
            }
            // Random.Range with ints excludes the upper bound, so every index of the chosen array
            // can come up.
            spr_Expression.spriteName = arr[Random.Range(0, arr.Length)];
            spr_Expression.MakePixelPerfect();

            // 重播
            playTween.Play(true);
        }


        private void setFollow()
        {
            if (playerObject != null)
            {
                // Skipped until a player is set, so the bubble stays where it is before
                // SetExpression runs.
                myTransform.position = ELROREL.Core.Manager.UIManager.WorldPositionToUIPosition(playerObject.controller.myRigidbody.position, BaseGameMode.MainCamera);
            }
        }


        #region PlayTween

        private void onUIPlayTweenFinished()
        {
            Destroy(myGameObject);
        }

        #endregion
    }
}
