/*
 * Caches a flock member's GameObject and Transform in Awake so that the movement and steering code
 * can use them without repeated lookups.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Map.Group {
    /// <summary>
    /// 群体对象控制器
    /// </summary>
	public class GroupObjectController : MonoBehaviour {
        GameObject _myGameObject;
        /// <summary>
        /// 物体
        /// </summary>
        public GameObject myGameObject {
            get { return _myGameObject; }
        }

        Transform _myTransform;
        /// <summary>
        /// 变换
        /// </summary>
        public Transform myTransform {
            get { return _myTransform; }
        }

        void Awake() {
            _myGameObject = gameObject;
            _myTransform = GetComponent<Transform>();
        }
    }
}
