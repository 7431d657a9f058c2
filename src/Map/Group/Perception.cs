/*
 * Every 0.3 s, rebuilds the list of other flock members within radius on the chosen layers, which
 * the steering behaviours read as neighbours. Between refreshes the list holds the last snapshot
 * and may include members that have since moved away.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Scripts.Map.Group {
    /// <summary>
    /// 感知
    /// </summary>
    public class Perception : MonoBehaviour {
        /// <summary>
        /// 半径
        /// </summary>
        public float radius;
        /// <summary>
        /// 层遮罩
        /// </summary>
        public LayerMask layerMask;

        List<GroupObject> _groupObjects;
        /// <summary>
        /// 形成群体的集合
        /// </summary>
        public List<GroupObject> groupObjects {
            get { return _groupObjects; }
        }

        GroupObject _myGroupObject;

        void Awake() {
            _myGroupObject = GetComponent<GroupObject>();
            _groupObjects = new List<GroupObject>();
        }

        float _timer;//计时

        void Update() {
            if (_timer < Time.time) {
                _timer = Time.time + 0.3f;
                _groupObjects.Clear();
                Collider[] cols = Physics.OverlapSphere(_myGroupObject.controller.myTransform.position, radius, layerMask);
                GroupObject go = null;
                for (int i = 0; i < cols.Length; i++) {
                    go = cols[i].GetComponent<GroupObject>();
                    // Drops this object's own collider, which lies inside its own sphere, and any
                    // collider without a GroupObject.
                    if (go != null && go != _myGroupObject) {
                        _groupObjects.Add(go);
                    }
                }
            }
        }
    }
}
