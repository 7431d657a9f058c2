/*
 * Shows a floating label that rises from a world position and removes itself. Init must run first,
 * because it registers the handler that destroys the object when the tween finishes. Reset then
 * places the label over the converted screen point under the given UIGame and plays a tween that
 * moves it 90 units up.
 */
using UnityEngine;
using static ELROREL.Core.velvator;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Main;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Game.Scripts.GameEntitys;
using Assets.Game.Scripts.PoolHelper;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIScoreTips")]
    public class UIScoreTips : UIBase
    {
        public UIPlayTween playTween;
        public TweenPosition tweenPosition;
        public UILabel lab_Score;

        public override void Init()
        {
            playTween.resetOnPlay = true;
            // This handler destroys the object when the tween ends, so each instance is used for a
            // single showing.
            playTween.onFinished.Add(new EventDelegate(onUIPlayTweenFinishedHandler));
        }

        public override void Reset()
        {
        }

        public void Reset(string text, UIGame uiGame, Vector3 worldPosition)
        {
            lab_Score.text = text;
            tweenPosition.from = UIManager.WorldPositionToUIPosition(worldPosition, BaseGameMode.MainCamera);
            // Vector3 is a struct, so to is a copy of from, and raising its y moves only the end
            // point.
            tweenPosition.to = tweenPosition.from;
            tweenPosition.to.y += 90f;
            // The parent is set before the scale and local position, so the converted UI position
            // is applied in uiGame's local space.
            myTransform.parent = uiGame.myTransform;
            myTransform.localScale = Vector3.one;
            myTransform.localPosition = tweenPosition.from;
            playTween.Play(true);
        }

        public override void Dispose()
        {
            // Clears every onFinished delegate, not only the one added in Init.
            playTween.onFinished.Clear();
        }

        private void onUIPlayTweenFinishedHandler()
        {
            Destroy(myGameObject);
        }
    }
}
