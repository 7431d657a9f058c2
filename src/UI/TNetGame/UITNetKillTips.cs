/*
 * Shows a floating kill message. Reset sets its text, parents it and places it at a random point
 * inside the given rectangle, then plays its tween, and the object destroys itself when the tween
 * finishes.
 */
using UnityEngine;

namespace Assets.Game.Scripts.UI.TNetGame
{
    [AddComponentMenu("Game/UI/TNetGame/UITNetKillTips")]
    public class UITNetKillTips : UIBase
    {
        public UIPlayTween playTween;

        public UILabel lab_Tips;

        public override void Init()
        {
            // resetOnPlay makes each play start from the beginning of the tween.
            playTween.resetOnPlay = true;
            playTween.onFinished.Add(new EventDelegate(onPlayTweenFinishedHandler));
        }

        public override void Reset()
        {

        }

        public void Reset(string text, Transform parent, Transform leftTop, Transform rightBottom)
        {
            lab_Tips.text = text;

            myTransform.parent = parent;
            myTransform.localScale = Vector3.one;

            Vector3 position = Vector3.zero;
            position.x = UnityEngine.Random.Range(leftTop.position.x, rightBottom.position.x);
            // x runs from leftTop to rightBottom and y from rightBottom up to leftTop, while z
            // stays 0.
            position.y = UnityEngine.Random.Range(rightBottom.position.y, leftTop.position.y);

            myTransform.position = position;

            playTween.Play(true);
        }

        public override void Dispose()
        {
            playTween.onFinished.Clear();
        }

        private void onPlayTweenFinishedHandler()
        {
            MonoBehaviour.Destroy(myGameObject);
        }
    }
}
