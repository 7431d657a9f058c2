using System;

namespace ELROREL.Core
{
    /// <summary>
    /// 提示框
    /// </summary>
    public interface IUIAlert
    {
        /// <summary>
        /// 显示提示
        /// </summary>
        /// <param name="text">内容</param>
        /// <param name="onClose">关闭后回调</param>
        void Show(string text, Action onClose = null);
    }
}
