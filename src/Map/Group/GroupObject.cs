/*
 * Moves one flock member by summing five steering behaviours into a velocity, then moving and
 * turning its transform every frame. Awake binds each behaviour to this object. The total is
 * rebuilt only every 0.2 s and reused in between, while Perception supplies the neighbour list the
 * behaviours read. Behaviours also read this object's current velocity, so each new total partly
 * corrects the previous one.
 */
using UnityEngine;
using Assets.Game.Scripts.Map.Group.Steering;

namespace Assets.Game.Scripts.Map.Group {
    /// <summary>
    /// 群体对象
    /// </summary>
    [RequireComponent(typeof(Collider))]
    [AddComponentMenu("Game/Map/Group/GroupObject")]
    [RequireComponent(typeof(GroupObjectController))]
    [RequireComponent(typeof(Perception))]
    public class GroupObject : MonoBehaviour {
        /// <summary>
        /// 最大移动速度
        /// </summary>
        public float maxVelocity = 10;
        /// <summary>
        /// 旋转速度
        /// </summary>
        public float rotate = 0.9f;

        GroupObjectController _controller;
        /// <summary>
        /// 控制器
        /// </summary>
        public GroupObjectController controller {
            get { return _controller; }
        }

        Perception _perception;
        /// <summary>
        /// 感知
        /// </summary>
        public Perception perception {
            get { return _perception; }
        }

        SteeringBase[] _steerings;
        float _sqrMaxVelocity;
        /// <summary>
        /// 最大移动速度（平方）
        /// </summary>
        public float sqrMaxVelocity {
            get { return _sqrMaxVelocity; }
        }

        /// <summary>
        /// 队列（路径一致）
        /// </summary>
        public SteeringForAlignment alignment;
        /// <summary>
        /// 凝聚(朝向大部队中心)
        /// </summary>
        public SteeringForCohesion cohesion;
        /// <summary>
        /// 环路径
        /// </summary>
        public SteeringForLoopPath loopPath;
        /// <summary>
        /// 分离
        /// </summary>
        public SteeringForSeparation separation;
        /// <summary>
        /// 漫步
        /// </summary>
        public SteeringForWander wander;

        Vector3 _velocity;//速度
        /// <summary>
        /// 速度
        /// </summary>
        public Vector3 velocity {
            get { return _velocity; }
        }

        void Awake() {
            _controller = GetComponent<GroupObjectController>();
            _perception = GetComponent<Perception>();

            // Squared once so the speed cap compares sqrMagnitude without a square root; e.g.
            // maxVelocity 10 gives 100.
            _sqrMaxVelocity = maxVelocity * maxVelocity;

            // Fixed order of five slots; every field must be assigned, since Init is called on
            // each one.
            _steerings = new SteeringBase[5];
            _steerings[0] = alignment;
            _steerings[1] = cohesion;
            _steerings[2] = loopPath;
            _steerings[3] = separation;
            _steerings[4] = wander;
            for (int i = 0;i < _steerings.Length;i++) {
                _steerings[i].Init(this);
            }
        }

        float _timer;//计时器

        // Update is called once per frame
        void Update() {
            //每0.2s更新速度
            if (_timer < Time.time) {
                _timer = Time.time + 0.2f;
                _velocity = Vector3.zero;
                for (int i = 0;i < _steerings.Length;i++) {
                    if (_steerings[i].enabled) {
                        // Disabled behaviours add nothing; each behaviour applies its own weight
                        // inside Velocity.
                        _velocity += _steerings[i].Velocity();
                    }
                }
            }
            //控制向量
            if (_velocity.sqrMagnitude > sqrMaxVelocity) {
                // Caps the length, e.g. a sum of (30, 0, 40), length 50, becomes (6, 0, 8) with
                // maxVelocity 10.
                _velocity = _velocity.normalized * maxVelocity;
            }
            //控制位置
            controller.myTransform.position += _velocity * Time.deltaTime;
            //控制面对方向
            if (!Mathf.Approximately(_velocity.sqrMagnitude, 0)) {
                // Skipped at zero speed, which gives no direction; otherwise forward turns a
                // fraction rotate × deltaTime toward the velocity.
                controller.myTransform.forward = Vector3.Slerp(controller.myTransform.forward, _velocity, rotate * Time.deltaTime);
            }
        }
    }
}
