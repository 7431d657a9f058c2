using UnityEngine;

namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// Flying fragment spawned for a duplicate car (the box has already credited it). When its
    /// tween ends it plays the arrival on the box, then destroys itself.
    /// </summary>
    [AddComponentMenu("Game/UI/UIDebris")]
    public class UIDebris : UIBase
    {
        public UICarBox uiCarBox;
        public UIPlayTween playTween;
        public TweenPosition tweenPosition;

        public override void Init()
        {
            playTween.resetOnPlay = true;
            playTween.onFinished.Add(new EventDelegate(onUIPlayTweenFinished));
            tweenPosition.worldSpace = true;
        }

        public override void Reset()
        {
        }

        public void Reset(UICarBox ui)
        {
            uiCarBox = ui;
            myTransform.SetParent(uiCarBox.myTransform);
            myTransform.localScale = Vector3.one;
            // World-space positions are used because worldSpace is set in Init.
            tweenPosition.from = uiCarBox.myTransform.position;
            tweenPosition.to = uiCarBox.eff_DebrisBoom.transform.position;
            playTween.Play(true);
        }

        public override void Dispose()
        {
            playTween.onFinished.Clear();
        }

        void onUIPlayTweenFinished()
        {
            // The arrival plays only if the box is still set, and the object is always destroyed.
            if(uiCarBox != null)
            {
                uiCarBox.AddDebris();
            }
            Destroy(myGameObject);
        }
    }
}
