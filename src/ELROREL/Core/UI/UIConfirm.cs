/*
 * Builds a hidden yes/no panel under a UI root; Show then fills in the text and both callbacks and
 * raises the panel above its siblings. Each button handler passes its own callback to close, which
 * lets only the first click through, so at most one of the two callbacks runs per panel.
 */
using System;
using UnityEngine;
using ELROREL.Core.Manager;

namespace ELROREL.Core.UI
{
    /// <summary>
    /// 确认框: 文本 lab_Text, 按钮 but_OK / but_Cancel
    /// Either button destroys the panel and then runs its callback.
    /// </summary>
    public class UIConfirm : MonoBehaviour
    {
        private UILabel _lab_Text;              // 内容
        private Action _onOk;                   // 确定回调
        private Action _onCancel;               // 取消回调
        /// <summary>
        /// Set on the first click, because Destroy only takes effect at the end of the frame and a
        /// second click in that frame would otherwise run a callback again.
        /// </summary>
        private bool _isClosed;                 // 是否已关闭

        /// <summary>
        /// 创建(未显示)
        /// </summary>
        /// <param name="parent">UI根节点</param>
        public static UIConfirm Create(Transform parent)
        {
            GameObject go = UIManager.CreateChild(parent, "UIConfirm");
            go.SetActive(false);
            UIConfirm confirm = go.AddComponent<UIConfirm>();
            confirm._lab_Text = UIManager.CreateLabel(go.transform, "lab_Text", string.Empty);
            UIEventListener.Get(UIManager.CreateButton(go.transform, "but_OK", "OK")).onClick += confirm.onOKClickHandler;
            UIEventListener.Get(UIManager.CreateButton(go.transform, "but_Cancel", "CANCEL")).onClick += confirm.onCancelClickHandler;
            return confirm;
        }

        /// <summary>
        /// 显示确认
        /// </summary>
        /// <param name="text">内容</param>
        /// <param name="onOk">确定回调</param>
        /// <param name="onCancel">取消回调</param>
        public void Show(string text, Action onOk, Action onCancel = null)
        {
            _lab_Text.text = text;
            _onOk = onOk;
            _onCancel = onCancel;
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
        }

        private void onOKClickHandler(GameObject go)
        {
            close(_onOk);
        }

        private void onCancelClickHandler(GameObject go)
        {
            close(_onCancel);
        }

        private void close(Action callback)
        {
            if (_isClosed)
                return;
            _isClosed = true;
            Destroy(gameObject);
            // onCancel defaults to null, so Cancel with no handler just closes the panel.
            if (callback != null)
                callback();
        }
    }
}
