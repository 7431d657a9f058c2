/*
 * Creates a floating text under a UI root that shows at once above its siblings, counts its own
 * lifetime down in Update, and destroys itself after LIFE_TIME seconds of real time.
 */
using UnityEngine;
using ELROREL.Core.Manager;

namespace ELROREL.Core.UI
{
    /// <summary>
    /// 飘字提示: 文本 lab_Text, 显示一段时间后自动销毁(不受时间缩放影响)
    /// </summary>
    public class UITips : MonoBehaviour
    {
        public const float LIFE_TIME = 2f;      // 显示时间(秒)

        private UILabel _lab_Text;              // 内容
        private float _timer;                   // 剩余时间

        /// <summary>
        /// 创建并显示
        /// </summary>
        /// <param name="parent">UI根节点</param>
        /// <param name="text">内容</param>
        public static UITips Create(Transform parent, string text)
        {
            GameObject go = UIManager.CreateChild(parent, "UITips");
            UITips tips = go.AddComponent<UITips>();
            tips._lab_Text = UIManager.CreateLabel(go.transform, "lab_Text", text);
            tips._timer = LIFE_TIME;
            go.transform.SetAsLastSibling();
            return tips;
        }

        void Update()
        {
            if (_timer > 0f)
            {
                // Unscaled delta keeps the countdown running while Time.timeScale is zero; at
                // 0.016 s per frame, 2 seconds end after about 125 frames.
                _timer -= Time.unscaledDeltaTime;
                if (_timer <= 0f)
                    Destroy(gameObject);
            }
        }
    }
}
