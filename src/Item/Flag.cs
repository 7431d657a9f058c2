/*
 * Capture point for the occupy round. In the Old state, each unpaused frame compares the person's
 * squared distance to the radius. Inside the radius the occupy timer grows with real time; outside
 * it, or with no active person, the timer decays at decayRate. The progress bar is scaled to the
 * reached fraction. At occupyTime the state turns New, which plays the capture effects, swaps the
 * flag models after 0.5 seconds and ends an OccupyMode round as a success after 3 seconds.
 */
using UnityEngine;
using Assets.Game.Scripts.Data;
using ELROREL.Core.Manager;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.UI;
using Assets.Game.Scripts.LANGame;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Player.Computer;
using ELROREL.Core;

namespace Assets.Game.Scripts.Item
{
    [AddComponentMenu("Game/Item/Flag")]
    public class Flag : ExtensionMonoBehaviour
    {
        #region Fields

        #region 编辑器参数
        /// <summary>
        /// occupyTime is the seconds inside the radius needed to capture. decayRate multiplies
        /// deltaTime while progress is being lost. radius is in world units.
        /// </summary>
        public float occupyTime;
        public float decayRate;
        public float radius;

        public GameObject oldFlag;
        public GameObject newFlag;
        public GameObject progressbar;
        public Transform progressbar_Bar;
        public float progressbarMaxLength;

        public ParticleSystem particleRange;
        public ParticleSystem particleInRange;
        public ParticleSystem particleChange;

        public AudioSource audioSourceInRange;
        public AudioClip audioSuccessOccupy;
        #endregion

        private float _occupyTimer;
        private float _sqrRadius;
        #endregion

        #region Properties
        /// <summary>
        /// Assigning state always reruns the matching init method, even when the value is
        /// unchanged. That resets the visuals, and for New it schedules the end-of-round timers
        /// again.
        /// </summary>
        [SerializeField]
        private FlagState _state;
        public FlagState state
        {
            get { return _state; }
            set
            {
                _state = value;
                switch (value)
                {
                    case FlagState.Old:
                        initOld();
                        break;
                    case FlagState.New:
                        initNew();
                        break;
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the old flag with its range particles and bar, and resets progress to 0.
        /// </summary>
        private void initOld()
        {
            oldFlag.SetActive(true);
            newFlag.SetActive(false);
            progressbar.SetActive(true);

            particleRange.Play(true);
            particleInRange.Stop(true);
            particleChange.Stop(true);

            audioSourceInRange.Stop();

            _occupyTimer = 0;
        }

        private void initNew()
        {
            progressbar.SetActive(false);

            particleRange.Stop(true);
            particleInRange.Stop(true);
            particleChange.Play(true);

            audioSourceInRange.Stop();

            gbb.GetSoundManager.ClearEF();
            gbb.GetSoundManager.PlayEF(audioSuccessOccupy, 1f, 1);

            // Both timers run on the game mode's timer manager, so pausing delays the model swap
            // and the round end. With no game mode, nothing is scheduled and the old model stays
            // visible.
            if (BaseGameMode.Instance != null)
            {
                BaseGameMode.Instance.gameTimerManager.Regist((Timer t) =>
                {
                    oldFlag.SetActive(false);
                    newFlag.SetActive(true);
                }, 0.5f);


                BaseGameMode.Instance.gameTimerManager.Regist((Timer t) =>
                {
                    // Checked again because the mode may be gone after the 3 second wait. If
                    // GetGameMode gives null, nothing ends.
                    if (BaseGameMode.Instance == null)
                        return;

                    OccupyMode om = BaseGameMode.Instance.GetGameMode<OccupyMode>();

                    if (om != null)
                    {
                        om.EndGame(true);
                    }
                }, 3f);
            }
        }

        private void runState(float deltaTime)
        {
            switch (_state)
            {
                case FlagState.Old:
                    runOld(deltaTime);
                    break;
                case FlagState.New:
                    runNew(deltaTime);
                    break;
            }
        }

        private void runOld(float deltaTime)
        {
            Player.Person.Person person = BaseGameMode.Instance.person;
            // No person, or an inactive controller object, counts as out of range: the effects
            // stop and progress decays.
            if (person == null ||  !person.controller.myGameObject.activeSelf)
            {
                if (particleInRange.isPlaying)
                {
                    particleInRange.Stop(true);
                }
                if (audioSourceInRange.isPlaying)
                {
                    audioSourceInRange.Stop();
                }

                setOccupyTimer(_occupyTimer - deltaTime * decayRate);

                return;
            }

            // Squared distances avoid a square root. Example: radius 4 gives _sqrRadius 16, so a
            // person 3.5 units away (12.25) is inside.
            if ((person.controller.myTransform.position - myTransform.position).sqrMagnitude < _sqrRadius)
            {
                if (!particleInRange.isPlaying)
                {
                    particleInRange.Play(true);
                }
                if (!audioSourceInRange.isPlaying)
                {
                    audioSourceInRange.Play();
                }


                // Progress is gained at real-time speed but lost at deltaTime * decayRate. With
                // occupyTime 5 and decayRate 2, 3 seconds inside gives 3, and 1 second outside
                // then drops it to 1.
                setOccupyTimer(_occupyTimer + deltaTime);
            }

            else
            {
                if (particleInRange.isPlaying)
                {
                    particleInRange.Stop(true);
                }

                if (audioSourceInRange.isPlaying)
                {
                    audioSourceInRange.Stop();
                }

                setOccupyTimer(_occupyTimer - deltaTime * decayRate);
            }
        }

        /// <summary>
        /// Nothing runs once captured; the flag stays New.
        /// </summary>
        private void runNew(float deltaTime)
        {
        }

        private void Awake()
        {
            // Computed once, so changing radius at runtime does not affect the range check.
            _sqrRadius = radius * radius;

            // Forces Old at start, replacing any serialized _state and running initOld.
            state = FlagState.Old;
        }

        private void Update()
        {
            // No game mode, or a paused one, freezes both progress and decay.
            if (BaseGameMode.Instance == null || BaseGameMode.Instance.isPause)
                return;

            runState(Time.deltaTime);
        }

        private void OnDestroy()
        {
        }

        private void setOccupyTimer(float t)
        {
            _occupyTimer = t;

            // Clamped to 0..occupyTime before use, so the bar fraction stays within 0..1.
            if (_occupyTimer < 0)
            {
                _occupyTimer = 0;
            }
            else if (_occupyTimer > occupyTime)
            {
                _occupyTimer = occupyTime;
            }

            float per = _occupyTimer / occupyTime;

            progressbar_Bar.localScale = new Vector3(per * progressbarMaxLength, 1, 1);

            // After clamping, reaching the cap sets _occupyTimer to exactly occupyTime, so this
            // test succeeds on the frame the cap is reached.
            if (Mathf.Approximately(_occupyTimer, occupyTime))
            {
                completeOccupy();
            }
        }

        private void completeOccupy()
        {
            // The guard keeps the New init, with its sounds and timers, from running a second
            // time.
            if (state != FlagState.New)
                state = FlagState.New;
        }
        #endregion
    }
}
