/*
 * Produces the effects of something hitting this collider. The controller overload spawns each
 * ground effect flat at the controller's x and z, plays the one-shot effect sound, then plays the
 * collision sound and effect at the rigidbody position. After the effect sound plays, Update
 * allows it again only once CollisionDelay has passed, so rapid repeated hits sound once.
 */
using UnityEngine;
using Assets.Game.Scripts.Common;
using Assets.Game.Scripts.Player.Person;
using Assets.Game.Scripts.Weapon;

using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Player;

namespace Assets.Game.Scripts.Map
{
    /// <summary>
    /// 触发碰撞(挂载在道路末端)
    /// Plays an optional sound and spawns an optional effect at a point. Each is skipped when its
    /// asset is unassigned.
    /// </summary>
    [AddComponentMenu("Game/Map/TriggerCollision")]
    [RequireComponent(typeof(Collider))]
    public class TriggerCollision : MonoBehaviour
    {
        /// <summary>
        /// 效果音
        /// </summary>
        public AudioClip effectSound;
        /// <summary>
        /// 特效
        /// </summary>
        public GameObject[] effects;
        /// <summary>
        /// 碰撞音延迟
        /// </summary>
        public float CollisionDelay;
        BoxCollider _boxCollider;
        /// <summary>
        /// 盒子碰撞器
        /// </summary>
        public BoxCollider myBoxCollider {
            get { return _boxCollider; }
        }
        /// <summary>
        /// Starts true so the first hit plays the sound; cleared when it plays and set again by
        /// Update.
        /// </summary>
        bool isMustPlayAudio = true;
        float timer;
        public AudioClip soundCollison;
        public GameObject effectCollison;

        void Awake() {
            _boxCollider = GetComponent<BoxCollider>();
        }

        /// <summary>
        /// 创造效果
        /// </summary>
        public void CreateEffect(Controller controller)
        {
            // With no controller nothing is spawned or played.
            if (controller == null) {
                return;
            }
            if (effects != null) {
                for (int i = 0; i < effects.Length; i++) {
                    // Only the horizontal position is used, so effects land at y = 0 whatever the
                    // controller's height.
                    Instantiate(effects[i], new Vector3(controller.myTransform.position.x, 0f, controller.myTransform.position.z), Quaternion.Euler(90f, 0f, 0f));
                }
            }
            PlayEffectSound();
            this.CreateEffect(controller.myRigidbody.position);
        }
        public void CreateEffect(Vector3 position)
        {
            if (soundCollison != null)
            {
                ELROREL.Core.gbb.GetSoundManager.PlayEF(soundCollison, ELROREL.Core.gbb.GetRandomPitch(0.2f), 1);
            }
            if (effectCollison != null)
            {
                Instantiate(effectCollison, position, Quaternion.identity);
            }
        }

        /// <summary>
        /// 播放撞击那一刻的音频
        /// </summary>
        public void PlayEffectSound() {
            if (effectSound != null) {
                if (isMustPlayAudio) {
                    isMustPlayAudio = false;
                    ELROREL.Core.gbb.GetSoundManager.PlayEF(effectSound, 1f, 1f);
                    timer = 0;
                }
            }
        }

        // Update is called once per frame
        void Update() {
            // E.g. with CollisionDelay 0.5, a hit at t = 0 blocks the sound until about t = 0.5;
            // with CollisionDelay 0 the flag is set again every frame.
            if (timer < CollisionDelay) {
                timer += Time.deltaTime;
            }
            if (timer >= CollisionDelay) {
                isMustPlayAudio = true;
            }
        }
    }
}
