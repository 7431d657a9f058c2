/*
 * A timed mode. Entering InitGame sets score 0, one life, one extra life and a 120-second
 * countdown, and hides the flag. The countdown ticks only while running and unpaused, and ends the
 * game at 0. A computer that dies is replaced two timer seconds later if fewer than four players
 * remain.
 */
namespace Assets.Game.Scripts.GameMode
{
    using Assets.Game.Scripts.Model;
    using Assets.Game.Scripts.Player.Computer;
    using Assets.Game.Scripts.UI;
    using UnityEngine;
    using ELROREL.Core;
    using ELROREL.Core.Manager;

    public class CollectionMode : BaseGameMode
    {
        /// <summary>
        /// 倒计时
        /// </summary>
        [SerializeField]
        private int _countdown;

        public int countdown
        {
            get
            {
                return _countdown;
            }
        }

        public override void InitGameEnter()
        {
            Computer.AllComputerTargetIsPerson = false;

            SetScore(0);
            SetLife(1);
            SetLifeAdditional(1);
            _countdown = 120;
            gameTimerManager.Regist(runCountdown, 1f, -1);
            mapManager.flag.SetActive(false);
        }

        public override void RunGameEnter()
        {
        }

        public override void EndGameEnter()
        {
        }

        public override void InitGameExecute(float deltaTime)
        {
        }

        public override void RunGameExecute(float deltaTime)
        {
            if (isPause)
            {
                return;
            }

            gameTimerManager.Update(deltaTime);
        }

        public override void EndGameExecute(float deltaTime)
        {
        }

        public override void ComputerDeath()
        {
            // Checked after the dead computer has been removed, so with the starting four players
            // one death leaves 3 and triggers a replacement. The replacement uses a random AI
            // model other than the first.
            if (players.Count < 4)
            {
                AIModel ai = GlobalRes.Instance.AIModels[Random.Range(1, GlobalRes.Instance.AIModels.Length)];
                gameTimerManager.Regist(t =>
                {
                    RandomBrushComputer(ai);
                }, 2);
            }
        }

        private void runCountdown(Timer timer)
        {
            if (_countdown > 0)
            {
                _countdown--;
            }

            // Values of 60 and above show in white and values below 60 in red; for example, 60 is
            // white and 59 is red.
            UIGame.SetTime(_countdown, _countdown >= 60 ? Color.white : Color.red);

            // Using <= means a countdown already at 0 still ends the game. After that the flow
            // leaves RunGame and this timer is no longer updated.
            if (_countdown <= 0)
            {
                gbb.GetSoundManager.ClearEF();
                gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_TimeOver, 1, 1);

                this.EndGame();
            }
        }
    }
}
