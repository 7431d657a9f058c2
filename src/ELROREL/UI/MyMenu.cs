using System;
using UnityEngine;

namespace ELROREL.UI
{
    /// <summary>
    /// 下拉菜单
    /// A click on the menu's own object opens or closes its items (only while isEnabled); a click
    /// on an item fires onClickItem with that item. The menu does not close by itself: the
    /// handler calls CloseMenu.
    /// </summary>
    [AddComponentMenu("ELROREL/UI/MyMenu")]
    public class MyMenu : MonoBehaviour
    {
        public UILabel myLabel;                 // 当前选择文本
        public MyMenuItem[] items;              // 菜单项

        public event Action<MyMenuItem> onClickItem;    // 点击菜单项

        private bool _isEnabled = true;         // 是否可用
        private bool _isOpen;                   // 是否展开

        /// <summary>
        /// 是否可用(不可用时关闭菜单)
        /// </summary>
        public bool isEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                if (!_isEnabled)
                    CloseMenu();
            }
        }

        /// <summary>
        /// 是否展开
        /// </summary>
        public bool isOpen
        {
            get { return _isOpen; }
        }

        void Awake()
        {
            UIEventListener.Get(gameObject).onClick += onMenuClickHandler;
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    if (items[i] == null)
                        continue;
                    items[i].parent = this;
                    UIEventListener.Get(items[i].gameObject).onClick += onItemClickHandler;
                }
            }
        }

        /// <summary>
        /// 展开菜单
        /// </summary>
        public void OpenMenu()
        {
            if (!_isEnabled)
                return;
            setItemsActive(true);
        }

        /// <summary>
        /// 关闭菜单
        /// </summary>
        public void CloseMenu()
        {
            setItemsActive(false);
        }

        private void setItemsActive(bool active)
        {
            _isOpen = active;
            if (items == null)
                return;
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] != null)
                    items[i].gameObject.SetActive(active);
            }
        }

        private void onMenuClickHandler(GameObject go)
        {
            if (_isOpen)
                CloseMenu();
            else
                OpenMenu();
        }

        private void onItemClickHandler(GameObject go)
        {
            MyMenuItem item = go.GetComponent<MyMenuItem>();
            if (item != null && onClickItem != null)
                onClickItem(item);
        }
    }
}
