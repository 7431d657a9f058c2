using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.Buff
{
    /// <summary>
    /// A buff that hangs a fan on the car for 8 seconds; the fan is parented to the hang point so
    /// it follows the car, and disappears with an effect at the end.
    /// </summary>
    public class FanBuff : BuffBase
    {
        private GameObject _fanEntity;

        public FanBuff(TNetPlayer tnetPlayer)
            : base(tnetPlayer)
        {
            id = BuffID.Fan;
            duration = 8f;
        }

        public override void Enter()
        {
            base.Enter();
            _fanEntity = GameObject.Instantiate(GlobalRes.Instance.Buff_TNet_Fan, tnetPlayer.controller.itemHangPoint, false);
            Assets.Game.Scripts.UI.TNetGame.UITNetGame.CreateUITNetBuffTips(Assets.Game.Scripts.Data.LanguageHelper.Instance.GetString("FAN"), new Color(0, 1, 1), tnetPlayer);
        }

        public override void Exit()
        {
            if (_fanEntity != null) GameObject.Destroy(_fanEntity);
            GameObject.Instantiate(GlobalRes.Instance.Effect_Disappear, tnetPlayer.controller.itemHangPoint.position, Quaternion.identity);
        }
    }
}
