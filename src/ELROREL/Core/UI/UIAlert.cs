using System;
using UnityEngine;
using ELROREL.Core.Manager;

namespace ELROREL.Core.UI
{
    /// <summary>
    /// 提示框: 文本 lab_Text, 按钮 but_OK
    /// Each Alert() builds its own panel, so several alerts stack with the newest on top. OK
    /// destroys the panel and then runs onClose.
    /// </summary>
    public class UIAlert : MonoBehaviour, IUIAlert
    {
        private UILabel _lab_Text;              // 内容
        private Action _onClose;                // 关闭回调
        private bool _isClosed;                 // 是否已关闭

        /// <summary>
        /// 创建(未显示)
        /// </summary>
        /// <param name="parent">UI根节点</param>
        public static UIAlert Create(Transform parent)
        {
            GameObject go = UIManager.CreateChild(parent, "UIAlert");
            go.SetActive(false);
            UIAlert alert = go.AddComponent<UIAlert>();
            alert._lab_Text = UIManager.CreateLabel(go.transform, "lab_Text", string.Empty);
            UIEventListener.Get(UIManager.CreateButton(go.transform, "but_OK", "OK")).onClick += alert.onOKClickHandler;
            return alert;
        }

        /// <summary>
        /// 显示提示
        /// </summary>
        /// <param name="text">内容</param>
        /// <param name="onClose">关闭后回调</param>
        public void Show(string text, Action onClose = null)
        {
            _lab_Text.text = text;
            _onClose = onClose;
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
        }

        private void onOKClickHandler(GameObject go)
        {
            if (_isClosed)
                return;
            _isClosed = true;
            Destroy(gameObject);
            if (_onClose != null)
                _onClose();
        }
    }
}
