using UnityEngine;

using Assets.Game.Scripts.TNetGame.Enumeration;
using Assets.Game.Scripts.TNetGame.Game.Player.Buff;

namespace Assets.Game.Scripts.TNetGame.Game.Player.State
{
    /// <summary>
    /// State after death: awards the point, then respawns the car after 3 seconds.
    /// </summary>
    public class DeathState : StateBase
    {
        private float _resetTimer;

        public DeathState(TNetPlayer tnetPlayer) : base(tnetPlayer)
        {
            id = StateID.Death;
        }

        public override void Enter()
        {
            if (tnetPlayer.IsMine())
            {
                _resetTimer = 0f;

                // Clears any active buff so its effect ends with the death.
                tnetPlayer.SetCurrentBuffID(BuffID.None);

                // Melee mode credits the last car that hit this one; team mode gives the point to
                // the other team.
                if (TNetGameManager.GetGameMode() == TNetGameMode.MeleeMode)
                {
                    tnetPlayer.AddScoreToLastCollisionPlayer(1);
                }
                else if (TNetGameManager.GetGameMode() == TNetGameMode.TeamMode)
                {
                    // A Blue player's death scores for Red; any other player's scores for Blue.
                    if (tnetPlayer.team == TNetTeamColor.Blue) TNetGameManager.RedTeamAddScore(1);
                    else TNetGameManager.BlueTeamAddScore(1);
                }
                
            }
        }

        public override void Execute(float deltaTime)
        {
            if (tnetPlayer.IsMine())
            {
                // Respawns once 3 seconds have passed; no transition is made from here.
                if (_resetTimer >= 3f) tnetPlayer.ResetTNetPlayerToRandomPosition();
                else _resetTimer += deltaTime;
            }
        }

        public override void Exit()
        {

        }

        public override bool MessageHandler(ELROREL.Core.Tool.FSMMessage message)
        {
            return false;
        }
    }
}
