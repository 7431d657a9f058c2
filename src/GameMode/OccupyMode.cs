/*
 * Occupy rules. On entry every computer is set to target the person, score and life start at 0 and
 * 3, and gems are hidden. Two timers are registered: one refreshes the UI clock every second, and
 * one tries every 2 seconds to add a random computer while fewer than four players exist. The
 * round ends through EndGame(bool), which Flag calls with true once the flag is taken.
 * isSuccessOccupy then reports the outcome.
 */
using System;
using System.Linq;
using ELROREL.Core.Manager;
using UnityEngine;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.UI;
using Assets.Game.Scripts.Item;
using Assets.Game.Scripts;

namespace Assets.Game.Scripts.GameMode
{
    public class OccupyMode : BaseGameMode
    {
        private bool _isSuccessOccupy = false;
        public bool isSuccessOccupy
        {
            get { return _isSuccessOccupy; }
        }

        public OccupyMode()
            : base()
        {
        }

        public override void InitGameEnter()
        {
            Player.Computer.Computer.AllComputerTargetIsPerson = true;

            SetScore(0);
            SetLife(3);
            SetLifeAdditional(1);
            // Reset each round so a previous win does not carry into the next one.
            _isSuccessOccupy = false;

            // Both timers take 1f or 2f as the interval and -1 as the count argument. They only
            // advance through gameTimerManager.Update in RunGameExecute.
            gameTimerManager.Regist(delegate(Timer t)
            {
                UIGame.SetTime(gameTime, Color.white);
            }, 1f, -1, TimerStateType.Normal);

            gameTimerManager.Regist(runBrushComputer, 2f, -1, TimerStateType.Normal);

            mapManager.gems.SetActive(false);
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
                return;

            gameTimerManager.Update(deltaTime);
        }

        public override void EndGameExecute(float deltaTime)
        {
        }

        #region Private Methods
        /// <summary>
        /// The result is stored before the base EndGame() runs, so anything reading isSuccessOccupy
        /// during end handling sees it.
        /// </summary>
        public void EndGame(bool success)
        {
            _isSuccessOccupy = success;

            EndGame();
        }

        private void runBrushComputer(Timer timer)
        {
            if (players.Count < 4)
            {
                // Random.Range with ints excludes the upper bound, so only AIModels 0, 1 or 2 are
                // chosen here, never index 3.
                Model.AIModel ai = GlobalRes.Instance.AIModels[UnityEngine.Random.Range(0, 3)];

                RandomBrushComputer(ai, true);
            }
        }
        #endregion
    }
}
