using UnityEngine;

namespace Assets.Game.Scripts.Map.Group.Steering {
    /// <summary>
    /// 动作基类
    /// </summary>
    public abstract class SteeringBase {
        GroupObject _groupObject;
        /// <summary>
        /// 群体对象
        /// </summary>
        public GroupObject groupObject {
            get { return _groupObject; }
        }

        /// <summary>
        /// 可用
        /// </summary>
        public bool enabled = true;
        /// <summary>
        /// 权重
        /// </summary>
        public float weight = 1;

        /// <summary>
        /// 速度
        /// </summary>
        protected Vector3 velocity;

        /// <summary>
        /// 初始化角色
        /// </summary>
        /// <param name="go"></param>
        public virtual void Init(GroupObject go) {
            // Init must run before Velocity, since every behaviour reads from groupObject.
            _groupObject = go;
        }

        /// <summary>
        /// 获得速度
        /// </summary>
        /// <returns></returns>
        public abstract Vector3 Velocity();
    }
}
