/*
 * Shows floating text over a player. Reset(text, color, uiGame, player) parents the tip under the
 * game UI and places it at the player's rigidbody position, converted to UI space through the main
 * camera. It then plays the tween. FixedUpdate keeps the tip on the player while it animates, and
 * the tip destroys itself when the tween finishes.
 */
using UnityEngine;

using ELROREL.Core.Manager;
using ELROREL.Core;

using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.UI
{
    [UnityEngine.AddComponentMenu("Game/UI/UIItemTips")]
    public class UIItemTips : UIBase
    {
        public UIPlayTween playTween;
        public UILabel lab_Text;

        [HideInInspector]
        public PlayerObject playerObject;

        public override void Init()
        {
            playTween.resetOnPlay = true;
            playTween.onFinished.Add(new EventDelegate(onUIPlayTweenFinished));
        }

        public override void Reset()
        {

        }

        public void Reset(string text, Color color, UIGame uiGame, PlayerObject playerObject)
        {
            this.playerObject = playerObject;

            myTransform.parent = uiGame.myTransform;
            myTransform.localScale = Vector3.one;
            // Placing the tip before the tween plays keeps the first frame from showing it at a
            // stale position.
            myTransform.position = UIManager.WorldPositionToUIPosition(playerObject.controller.myRigidbody.position, BaseGameMode.MainCamera);

            lab_Text.text = text;
            lab_Text.color = color;
            playTween.Play(true);
        }

        void FixedUpdate()
        {
            // Tracking runs only once the overload has set playerObject; the parameterless Reset
            // leaves it as it was.
            if (playerObject != null)
            {
                myTransform.position = UIManager.WorldPositionToUIPosition(playerObject.controller.myRigidbody.position, BaseGameMode.MainCamera);
            }
        }

        public override void Dispose()
        {
            playTween.onFinished.Clear();
        }

        private void onUIPlayTweenFinished()
        {
            // The tip is destroyed rather than reused, so every Reset call needs a fresh instance.
            GameObject.Destroy(myGameObject);
        }
    }
}
