/*
 * Shows a kill tip that flies from a random point inside the box spanned by leftTop and
 * rightBottom to the world position to. When the flight ends it adds 1 to the score, 1 to the
 * stored gold and 1 to RaldaZoAdsHelper.InGameGoldAdd, then destroys itself. The gold change is
 * not saved in this class.
 */
using ELROREL.Core.Manager;
using ELROREL.Core;

using Assets.Game.Scripts.Data;

using Assets.Game.Scripts.GameMode;
using UnityEngine;

namespace Assets.Game.Scripts.UI
{
    [UnityEngine.AddComponentMenu("Game/UI/UIKillTips")]
    public class UIKillTips : UIBase
    {
        public UIPlayTween playTween;
        public TweenPosition tween;
        public UILabel lab_Text;

        public override void Init()
        {
            playTween.resetOnPlay = true;
            playTween.onFinished.Add(new EventDelegate(onUIPlayTweenFinished));

            // World space is needed because from and to are built from transform.position values,
            // not local coordinates.
            tween.worldSpace = true;
        }

        public override void Reset()
        {

        }

        public void Reset(string text,
            UnityEngine.Transform parent,
            UnityEngine.Transform leftTop,
            UnityEngine.Transform rightBottom,
            UnityEngine.Vector3 to)
        {
            lab_Text.text = text;

            myTransform.parent = parent;
            myTransform.localScale = UnityEngine.Vector3.one;

            UnityEngine.Vector3 from = UnityEngine.Vector3.zero;
            // x lies between the two corners' x values and y between their y values, while z stays
            // 0. For leftTop (-2, 1) and rightBottom (2, -1), the start lies in that 4×2 box.
            from.x = UnityEngine.Random.Range(leftTop.position.x, rightBottom.position.x);
            from.y = UnityEngine.Random.Range(rightBottom.position.y, leftTop.position.y);

            tween.from = from;
            tween.to = to;
            playTween.Play(true);
        }

        public override void Dispose()
        {
            playTween.onFinished.Clear();
        }

        private void onUIPlayTweenFinished()
        {
            // The reward is granted only when the tween completes, so a tip destroyed before then
            // adds nothing.
            BaseGameMode.Instance.SetScore(BaseGameMode.Instance.score + 1);
            GameLocalDataHelper.Instance.data.gold++;
            RaldaZoAdsHelper.InGameGoldAdd++;

            UnityEngine.GameObject.Destroy(myGameObject);
        }
    }
}
