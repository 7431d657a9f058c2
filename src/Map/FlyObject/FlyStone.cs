/*
 * A flying stone pushes itself along its local force vector each physics step while under a speed
 * cap. It removes itself once it passes the manager's squared boundary or the game leaves the run
 * flow. Hitting a Player-tagged collider plays a randomly pitched collision sound and spawns an
 * impact effect at the first contact point.
 */
using UnityEngine;
using Assets.Scripts.Debuger;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts;

namespace Assets.Game.Scripts.Map.FlyObject {
    /// <summary>
    /// Fly石
    /// </summary>
    [AddComponentMenu("Game/Map/FlyObject/FlyStone")]
    public class FlyStone : FlyObjectBase {
        /// <summary>
        /// 推力
        /// </summary>
        public Vector3 force;
        /// <summary>
        /// 速度的平方上限
        /// </summary>
        public float sqrVelocityLimit;

        void FixedUpdate() {
            // A missing manager also removes the stone, since the boundary check below reads it.
            if (BaseGameMode.Instance.flow != GameFlow.RunGame || flyManager == null) {
                Destroy(myGameObject);
            }
            else {
                // While paused, neither the thrust nor the boundary check runs.
                if (BaseGameMode.Instance.isPause) {
                    return;
                }
                //Velocity表示刚体的速度
                //值得注意的是，速度是一个向量类型，包括x，y，z轴三个方向的值，Vector3.magnitude则表示这个向量的大小，或者是长度，其公式是：sqr(x*x+y*y+z*z)，但是比较两个向量的大小，长度永远比平方后的长度要小，那么我们使用速度乘以速度的平方（Vector3.sqrMagnitude）来消掉根号，那样就变成比较两个值
                if (myRigidbody.velocity.sqrMagnitude < sqrVelocityLimit) {
                    //施加一个作用在物体上的相对力。
                    myRigidbody.AddRelativeForce(force);
                }
                //飞翔物超越世界观边界拥有 自动销毁
                if ((myRigidbody.position - flyManager.worldCenter).sqrMagnitude >= flyManager.sqrDestroyBoundary) {//直接对比平方值,能提高效能
                    // E.g. sqrDestroyBoundary 10000 removes the stone once it is 100 units or more
                    // from worldCenter.
                    Destroy(myGameObject);
                }
            }
        }

        void OnCollisionEnter(Collision col) {
            //碰撞到角色则撞击音效
            if (col.collider.CompareTag("Player")) {
                ELROREL.Core.gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Collision, ELROREL.Core.gbb.GetRandomPitch(0.2f), 0.5f);
                Instantiate(GlobalRes.Instance.Effect_Collision, col.contacts[0].point, Quaternion.identity);
            }
        }
    }
}
