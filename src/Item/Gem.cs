/*
 * Score pickup that respawns. When any player touches it, the collider turns off and the gem flies
 * toward that player each frame. On arrival, a person during RunGame receives the score through
 * ItemManager. The gem then hides for a random 6 to 18 seconds and reappears at its starting spot.
 * Update switches between flying, waiting and showing based on gemRenderer's active state.
 */
using UnityEngine;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.Item
{
    [AddComponentMenu("Game/Item/Gem")]
    [RequireComponent(typeof(Collider))]
    public class Gem : ExtensionMonoBehaviour
    {
        #region Fields
        public int score;

        public Collider gemCollider;
        public GameObject gemRenderer;
        public float speed;

        /// <summary>
        /// Start position captured in Awake and reused by every respawn.
        /// </summary>
        private Vector3 _position;
        private bool _isTargetGet = false;
        private PlayerObject _target;
        private float _timer;
        private float _duration;
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            _position = myTransform.position;
        }

        private void Update()
        {
            if (BaseGameMode.Instance == null || BaseGameMode.Instance.isPause)
                return;

            if (gemRenderer.activeSelf)
            {
                if (_isTargetGet)
                {
                    if (_target != null)
                    {
                        // MoveTowards caps each step at speed * deltaTime, so the gem never
                        // overshoots its target.
                        myTransform.position = Vector3.MoveTowards(myTransform.position, _target.controller.myTransform.position, speed * Time.deltaTime);

                        // 0.04 is a squared distance, so pickup happens within 0.2 units.
                        if ((_target.controller.myTransform.position - myTransform.position).sqrMagnitude <= .04f)
                        {
                            Player.Person.Person person = _target as Player.Person.Person;
                            // Computers, and arrivals outside RunGame, still hide the gem but give
                            // no score.
                            if (person != null && BaseGameMode.Instance != null && BaseGameMode.Instance.flow == GameFlow.RunGame)
                            {
                                ItemManager.Instance.GetGem(person, score);
                            }

                            hideGem();
                        }
                    }
                    else
                    {
                        // A target that becomes null mid-flight hides the gem and restarts the
                        // respawn wait.
                        hideGem();
                    }
                }
            }

            else
            {
                // Before the first hide, _timer and _duration are both 0, so a gem that starts
                // hidden is shown on its first unpaused frame.
                if (_timer >= _duration)
                {
                    showGem();
                }
                else
                {
                    _timer += Time.deltaTime;
                }
            }
        }

        private void OnTriggerEnter(Collider col)
        {
            PlayerObject player = PlayerObject.GetPlayerObjectFromCollider(col);

            if (player == null)
                return;

            // Disabled at once so another player touching the gem in flight cannot retarget it.
            gemCollider.enabled = false;

            getTarget(player);
        }
        #endregion

        #region Methods
        private void resetTimer()
        {
            _timer = 0;
            // Float Random.Range gives a wait anywhere from 6 to 18 seconds.
            _duration = UnityEngine.Random.Range(6f, 18f);
        }

        private void getTarget(PlayerObject target)
        {
            _isTargetGet = true;
            _target = target;
        }

        private void showGem()
        {
            gemCollider.enabled = true;
            gemRenderer.SetActive(true);
            myTransform.position = _position;
        }

        private void hideGem()
        {
            gemCollider.enabled = false;
            gemRenderer.SetActive(false);
            _isTargetGet = false;
            _target = null;
            resetTimer();
        }
        #endregion
    }
}
