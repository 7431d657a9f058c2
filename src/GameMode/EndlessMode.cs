/*
 * Endless rules on top of BaseGameMode. On entry the shared Computer.AllComputerTargetIsPerson
 * flag is cleared, score and life start at 0 and 3, and the gems and the flag are hidden. Each
 * computer death schedules a replacement computer while fewer than four players remain. The
 * replacement's AI model is chosen by the current score, so opponents get harder as the score
 * rises. Scheduled spawns only advance when RunGameExecute drives gameTimerManager, and that stops
 * while the game is paused.
 */
using System;
using System.Linq;
using ELROREL.Core.Manager;
using Assets.Game.Scripts.Player.Computer;
using Assets.Game.Scripts.UI;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Player;
using UnityEngine;

namespace Assets.Game.Scripts.GameMode
{
    public class EndlessMode : BaseGameMode
    {
        public EndlessMode()
            : base()
        {
        }

        public override void InitGameEnter()
        {
            Player.Computer.Computer.AllComputerTargetIsPerson = false;

            SetScore(0);
            SetLife(3);
            SetLifeAdditional(1);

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
                return;

            gameTimerManager.Update(deltaTime);
        }

        public override void EndGameExecute(float deltaTime)
        {
        }

        public override void ComputerDeath()
        {
            if (players.Count < 4)
            {
                Model.AIModel ai = null;

                // Score tiers map to AIModels 0 to 3. For example, a score of 50 falls in 32..63
                // and picks index 1. A score of 128 or more, and any negative score, reaches the
                // else branch and picks index 3.
                if (score >= 0 && score < 32)
                {
                    ai = GlobalRes.Instance.AIModels[0];
                }
                else if (score >= 32 && score < 64)
                {
                    ai = GlobalRes.Instance.AIModels[1];
                }
                else if (score >= 64 && score < 128)
                {
                    ai = GlobalRes.Instance.AIModels[2];
                }
                else
                {
                    ai = GlobalRes.Instance.AIModels[3];
                }


                // The lambda captures ai, so the tier is fixed at the moment of death even if the
                // score changes during the 2 second wait.
                gameTimerManager.Regist((Timer t) =>
                {
                    RandomBrushComputer(ai, true);
                }, 2f);
            }
        }
    }
}
