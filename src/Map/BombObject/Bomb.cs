/*
 * A placed bomb counts its own lifetime, flashes once the timer passes flashTime, and on reaching
 * lifeTime spawns its explosion prefab and removes itself. The timer only advances while the game
 * runs unpaused. Leaving the run flow destroys the bomb at once, and touching a Boundary trigger
 * destroys it without exploding.
 */
using UnityEngine;
using Assets.Scripts.Debuger;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.Map.BombObject {
    /// <summary>
    /// 炸弹
    /// </summary>
    [AddComponentMenu("Game/Map/BombObject/Bomb")]
    public class Bomb : ExtensionMonoBehaviour {
        /// <summary>
        /// 炸弹渲染器
        /// </summary>
        public Renderer bombRenderer;

        /// <summary>
        /// 炸弹的效果
        /// </summary>
        public GameObject bombEffect;

        /// <summary>
        /// 生命时间(该时间到了炸弹后爆炸)
        /// </summary>
        public float lifeTime;
        /// <summary>
        /// 开始闪烁的时间
        /// </summary>
        public float flashTime;

        /// <summary>
        /// The renderer's starting shader, kept so flashing can toggle between it and the highlight
        /// shader.
        /// </summary>
        Shader _bombShader;//原本的Shader
        float _timer;//计时器
        float _flashTimer;//闪烁计时器

        void Awake() {
            _bombShader = bombRenderer.material.shader;
            _timer = 0;
            _flashTimer = 0;
        }

        // Update is called once per frame
        void Update() {
            //如果是编辑模式则销毁
            if (BaseGameMode.Instance.flow != GameFlow.RunGame) {
                Destroy(myGameObject);
                return;
            }
            //暂停时候不计算
            if (BaseGameMode.Instance.isPause) {
                return;
            }
            //生命周期
            if (_timer < lifeTime) {
                _timer += Time.deltaTime;
                if (_timer >= flashTime) {
                    // At about 0.0167 s per frame the counter exceeds 0.1 after seven frames, and
                    // the eighth frame swaps without adding time, so the shader toggles roughly
                    // every eighth frame.
                    if (_flashTimer > 0.1f) {
                        _flashTimer = 0;
                        bombRenderer.material.shader = 
                            (bombRenderer.material.shader == _bombShader) 
                            ? GlobalRes.Instance.Shader_HighLight 
                            : _bombShader;
                    }
                    else {
                        _flashTimer += Time.deltaTime;
                    }
                }
            }
            else {
                // Reached once the timer has passed lifeTime; the explosion is a separate object,
                // so its effects go on after the bomb is gone.
                Instantiate(bombEffect,myTransform.position,Quaternion.identity);
                Destroy(myGameObject);
            }
        }

        void OnTriggerEnter(Collider col) {
            if (col.CompareTag("Boundary")) {
                Destroy(myGameObject);
            }
        }
    }
}
