/*
 * Shared base for flying objects, giving each a lazily fetched Rigidbody and the FlyManager that
 * spawned it.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Map.FlyObject {
    /// <summary>
    /// 飞翔物基类
    /// </summary>
    public abstract class FlyObjectBase : ExtensionMonoBehaviour {
        Rigidbody _myRigidbody;
        /// <summary>
        /// 刚体
        /// </summary>
        public Rigidbody myRigidbody {
            get {
                // Looked up on first access and cached; if none exists it stays null and is looked
                // up again next time.
                if (_myRigidbody == null) {
                    _myRigidbody = GetComponent<Rigidbody>();
                }
                return _myRigidbody;
            }
        }

        /// <summary>
        /// 飞翔物管理器
        /// </summary>
        [HideInInspector]
        public FlyManager flyManager;
    }
}
