using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.Buff
{
    /// <summary>
    /// A debuff that stops the car for 4 seconds (FrozenEnter sets isFrozen on the owner, which
    /// drives FrozenState), with an ice effect and a break effect at the end.
    /// </summary>
    public class FrozenBuff : BuffBase
    {
        private GameObject _frozenEntity;

        public FrozenBuff(TNetPlayer tnetPlayer)
            : base(tnetPlayer)
        {
            id = BuffID.Frozen;
            duration = 4f;
        }

        public override void Enter()
        {
            base.Enter();
            ELROREL.Core.gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Frozen, 1f, 1f);
            tnetPlayer.FrozenEnter();
            _frozenEntity = GameObject.Instantiate(GlobalRes.Instance.Buff_TNet_Frozen, tnetPlayer.controller.myRigidbody.position, tnetPlayer.controller.myRigidbody.rotation);
            GameObject.Instantiate(GlobalRes.Instance.Buff_Frozen_Create, tnetPlayer.controller.myRigidbody.position, Quaternion.identity);
            Assets.Game.Scripts.UI.TNetGame.UITNetGame.CreateUITNetBuffTips(Assets.Game.Scripts.Data.LanguageHelper.Instance.GetString("FROZEN"), Color.blue, tnetPlayer);
        }

        public override void Exit()
        {
            tnetPlayer.FrozenExit();
            if (_frozenEntity != null) GameObject.Destroy(_frozenEntity);
            GameObject.Instantiate(GlobalRes.Instance.Buff_Frozen_Broken, tnetPlayer.controller.myRigidbody.position, tnetPlayer.controller.myRigidbody.rotation);
        }
    }
}
