/*
 * A power buff that lasts 10 seconds. Enter plays a sound, spawns a power effect at the car, and
 * gives the effect a back-reference to this buff. It then calls PowerEnter on the player and shows
 * a red tip. Exit calls PowerExit and destroys the effect's object if it still exists.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.Buff
{
    /// <summary>
    /// A buff that doubles speed and drive force for 10 seconds, with a following effect.
    /// </summary>
    public class PowerBuff : BuffBase
    {
        private PowerEntity _powerEntity;

        public PowerBuff(TNetPlayer tnetPlayer)
            : base(tnetPlayer)
        {
            id = BuffID.Power;
            // Read by BuffBase.Execute on the owner, which clears the buff once the timer reaches
            // it.
            duration = 10f;
        }

        public override void Enter()
        {
            base.Enter();
            ELROREL.Core.gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Power, 1f, 1f);
            _powerEntity = GameObject.Instantiate(GlobalRes.Instance.Buff_TNet_Power, tnetPlayer.controller.myRigidbody.position, tnetPlayer.controller.myRigidbody.rotation).GetComponent<PowerEntity>();
            _powerEntity.buff = this;
            tnetPlayer.PowerEnter();
            Assets.Game.Scripts.UI.TNetGame.UITNetGame.CreateUITNetBuffTips(Assets.Game.Scripts.Data.LanguageHelper.Instance.GetString("POWER"), Color.red, tnetPlayer);
        }

        public override void Exit()
        {
            tnetPlayer.PowerExit();
            if (_powerEntity != null) GameObject.Destroy(_powerEntity.myGameObject);
        }
    }
}
