/*
 * A 120-second timed mode with unlimited respawns, using life -1 and no extra lives, in which the
 * gems and flag are hidden. Its countdown and its computer spawner tick once per timer second,
 * only while running and unpaused. The countdown ends the game when it reaches 0.
 */
namespace Assets.Game.Scripts.GameMode
{
    using Assets.Game.Scripts.Model;
    using Assets.Game.Scripts.Player.Computer;
    using Assets.Game.Scripts.UI;
    using UnityEngine;
    using ELROREL.Core.Manager;

    public class DestroyMode : BaseGameMode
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
            // Life -1 makes DiePlayer respawn the person on every death without spending lives.
            SetLife(-1);
            SetLifeAdditional(0);
            _countdown = 120;
            gameTimerManager.Regist(runCountdown, 1f, -1);
            gameTimerManager.Regist(runBrushComputer, 1f, -1);
            mapManager.gems.SetActive(false);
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

        private void runCountdown(Timer timer)
        {
            if (_countdown > 0)
            {
                _countdown--;
            }

            UIGame.SetTime(_countdown, _countdown >= 60 ? Color.white : Color.red);

            if (_countdown == 0)
            {
                ELROREL.Core.gbb.GetSoundManager.ClearEF();
                ELROREL.Core.gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_TimeOver, 1, 1);

                this.EndGame();
            }
        }

        private void runBrushComputer(Timer timer)
        {
            // While fewer than 8 players exist, each tick spawns two computers that share one AI
            // model, the first or second with even odds. Only the first of the two plays the spawn
            // sound. With 7 players, one tick makes 9, because the check runs once per tick.
            if (players.Count < 8)
            {
                AIModel ai = Random.value < 0.5f ? GlobalRes.Instance.AIModels[0] : GlobalRes.Instance.AIModels[1];

                RandomBrushComputer(ai);
                RandomBrushComputer(ai, false);
            }
        }
    }
}
