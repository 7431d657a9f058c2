using UnityEngine;
using ELROREL.Core.Manager;

namespace ELROREL.Core.UI
{
    /// <summary>
    /// 加载等待框: 文本 lab_Text, Show 显示, Hide 隐藏
    /// </summary>
    public class UILoad : MonoBehaviour
    {
        /// <summary>
        /// 创建(未显示)
        /// </summary>
        /// <param name="parent">UI根节点</param>
        public static UILoad Create(Transform parent)
        {
            GameObject go = UIManager.CreateChild(parent, "UILoad");
            go.SetActive(false);
            UILoad load = go.AddComponent<UILoad>();
            UIManager.CreateLabel(go.transform, "lab_Text", "LOADING");
            return load;
        }

        /// <summary>
        /// 显示
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
