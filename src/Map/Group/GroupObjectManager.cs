/*
 * Keeps a static instance that exposes the path points the flock follows, and spawns count flock
 * members on waking. Each member starts at a random spot within radius of the first path point,
 * with a random rotation.
 */
using UnityEngine;
using Assets.Scripts.Debuger;

namespace Assets.Game.Scripts.Map.Group {
    /// <summary>
    /// 群体对象管理器
    /// </summary>
    [AddComponentMenu("Game/Map/Group/GroupObjectManager")]
    public class GroupObjectManager : MonoBehaviour {
        static GroupObjectManager _Instance;
		public static GroupObjectManager Instance{
			get{return _Instance;}
		}

        /// <summary>
        /// 群体对象预置体
        /// </summary>
        public GameObject prefabGroupObject;
        /// <summary>
        /// 预备数量
        /// </summary>
        public int count = 10;
        /// <summary>
        /// 半径大小
        /// </summary>
        public float radius = 10;
        /// <summary>
        /// 固定点
        /// </summary>
        public Vector3[] points = new Vector3[4];

        void Awake() {
            // Set before spawning; the path behaviour reads the points through Instance.
            _Instance = this;
            for (int i = 0;i < count;i++) {
                Instantiate(prefabGroupObject, points[0] + Random.insideUnitSphere * radius, Random.rotation);
            }
        }
    }
}
