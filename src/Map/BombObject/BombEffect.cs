/*
 * An explosion object plays its sound when created, applies one explosion push once effectTime has
 * passed, and destroys itself at lifeTime. The push reaches the rigidbody of every collider inside
 * effectRadius, falling off with distance as AddExplosionForce does. _isBoom keeps it to one push
 * per explosion.
 */
using UnityEngine;
using Assets.Scripts.Debuger;

namespace Assets.Game.Scripts.Map.BombObject {
    /// <summary>
    /// 炸弹效果
    /// </summary>
    [AddComponentMenu("Game/Map/BombObject/BombEffect")]
    public class BombEffect : ExtensionMonoBehaviour {
        /// <summary>
        /// 爆炸音
        /// </summary>
        public AudioClip EffectSound;

        /// <summary>
        /// 生命周期
        /// </summary>
        public float lifeTime;
        /// <summary>
        /// 效果时间
        /// </summary>
        public float effectTime;
        /// <summary>
        /// 效果半径
        /// </summary>
        public float effectRadius;
        /// <summary>
        /// 爆炸力度
        /// </summary>
        public float explosionForce;

        float _timer;//计时器
        bool _isBoom;//是否爆炸

        void Awake() {
            _timer = 0;
            _isBoom = false;
            ELROREL.Core.gbb.GetSoundManager.PlayEF(EffectSound, 1f, 1f);
        }

        void FixedUpdate() {
            if (_timer >= lifeTime) {
                Destroy(myGameObject);
            }
            else {
                // Time.deltaTime inside FixedUpdate gives the fixed step, so both thresholds count
                // physics time.
                _timer += Time.deltaTime;
                //特效时间
                if (!_isBoom && _timer >= effectTime) {
                    _isBoom = true;
                    Collider[] _cols = Physics.OverlapSphere(myTransform.position, effectRadius);
                    if (_cols != null) {
                        for (int i = 0;i < _cols.Length;i++) {
                            // A rigidbody with several colliders in range is pushed once per
                            // collider.
                            if (_cols[i].attachedRigidbody != null) {
                                _cols[i].attachedRigidbody.AddExplosionForce(explosionForce, myTransform.position, effectRadius);
                            }
                        }
                    }
                }
            }
        }
    }
}
