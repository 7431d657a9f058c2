using System;
using UnityEngine;

namespace ELROREL.UI
{
    /// <summary>
    /// 摇杆
    /// Reads a press and drag on its own object through the NGUI messages OnPress(bool) and
    /// OnDrag(Vector2 delta), which the UI camera sends to the pressed object. The drag
    /// offset from the press point, capped at radius, gives the direction (x right, y up,
    /// normalised) and the intensity (offset / radius, 0 to 1).
    /// </summary>
    [AddComponentMenu("ELROREL/UI/MyJoystick")]
    public class MyJoystick : MonoBehaviour
    {
        public Transform thumb;                 // 摇杆头(可选), 跟随拖动
        public float radius = 100f;             // 最大拖动半径(UI像素)

        public event Action<bool> onControlState;                   // 按下/松开
        public event Action<Vector3, float> onControlJoystick;      // 方向, 力度

        private Vector2 _offset;                // 当前拖动偏移
        private bool _isPressed;                // 是否按下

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

        /// <summary>
        /// 重置摇杆显示(不发送事件)
        /// </summary>
        public void ResetUI()
        {
            _isPressed = false;
            _offset = Vector2.zero;
            if (thumb != null)
                thumb.localPosition = Vector3.zero;
        }

        void OnPress(bool state)
        {
            _isPressed = state;
            _offset = Vector2.zero;
            if (thumb != null)
                thumb.localPosition = Vector3.zero;
            if (onControlState != null)
                onControlState(state);
            if (!state && onControlJoystick != null)
                onControlJoystick(Vector3.zero, 0f);
        }

        void OnDrag(Vector2 delta)
        {
            if (!_isPressed)
                return;
            _offset += delta;
            float length = _offset.magnitude;
            if (length > radius)
            {
                _offset = _offset / length * radius;
                length = radius;
            }
            if (thumb != null)
                thumb.localPosition = new Vector3(_offset.x, _offset.y, 0f);
            if (onControlJoystick != null)
            {
                Vector3 direction = length > 0f ? new Vector3(_offset.x / length, _offset.y / length, 0f) : Vector3.zero;
                onControlJoystick(direction, radius > 0f ? length / radius : 0f);
            }
        }
    }
}
