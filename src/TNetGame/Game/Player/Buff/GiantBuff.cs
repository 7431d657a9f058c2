using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.Buff
{
    /// <summary>
    /// A buff that makes the car twice as big and heavy for 10 seconds; it has no effect object.
    /// </summary>
    public class GiantBuff : BuffBase
    {
        public GiantBuff(TNetPlayer tnetPlayer)
            : base(tnetPlayer)
        {
            id = BuffID.Giant;
            duration = 10f;
        }

        public override void Enter()
        {
            base.Enter();
            ELROREL.Core.gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Giant, 1f, 1f);
            tnetPlayer.GiantEnter();
            Assets.Game.Scripts.UI.TNetGame.UITNetGame.CreateUITNetBuffTips(Assets.Game.Scripts.Data.LanguageHelper.Instance.GetString("LARGER"), Color.green, tnetPlayer);
        }

        public override void Exit()
        {
            tnetPlayer.GiantExit();
        }
    }
}
