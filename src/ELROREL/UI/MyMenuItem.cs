using UnityEngine;

namespace ELROREL.UI
{
    /// <summary>
    /// 下拉菜单项
    /// The object's name carries the item's value (e.g. a numeric id).
    /// </summary>
    [AddComponentMenu("ELROREL/UI/MyMenuItem")]
    public class MyMenuItem : MonoBehaviour
    {
        public UILabel myLabel;                 // 文本

        [HideInInspector]
        public MyMenu parent;                   // 所属菜单

        private GameObject _myGameObject;
        public GameObject myGameObject
        {
            get
            {
                if (_myGameObject == null)
                    _myGameObject = gameObject;
                return _myGameObject;
            }
        }
    }
}
