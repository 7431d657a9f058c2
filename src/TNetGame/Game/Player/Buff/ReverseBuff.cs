/*
 * A timed buff: on entry it plays a sound, spawns a ReverseEntity at the player's rigidbody, links
 * it back to this buff and shows a tip. The owning client clears the buff after six seconds, and
 * Exit destroys the spawned entity.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.Buff
{
    public class ReverseBuff : BuffBase
    {
        private float           _timer;

        private ReverseEntity   _reverseEntity;

        public ReverseBuff(TNetPlayer tnetPlayer)
            : base(tnetPlayer)
        {
            id = BuffID.Reverse;
        }

        public override void Enter()
        {
            _timer = 0f;

            ELROREL.Core.gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Reverse, 1f, 0.4f);

            _reverseEntity = GameObject.Instantiate(GlobalRes.Instance.Buff_TNet_Reverse, tnetPlayer.controller.myRigidbody.position, Quaternion.identity).GetComponent<ReverseEntity>();
            // With this link the entity can follow the player, and it destroys itself once the
            // buff is null or has no player.
            _reverseEntity.buff = this;

            Assets.Game.Scripts.UI.TNetGame.UITNetGame.CreateUITNetBuffTips(Assets.Game.Scripts.Data.LanguageHelper.Instance.GetString("REVERSE"), Color.yellow, tnetPlayer);
        }

        public override void Execute(float deltaTime)
        {
            if (tnetPlayer.IsMine())
            {
                // Only the owning client advances the timer and ends the buff; at 60 frames per
                // second the six seconds take about 360 calls.
                if (_timer >= 6f) tnetPlayer.SetCurrentBuffID(BuffID.None);
                else _timer += deltaTime;
            }
        }

        public override void Exit()
        {
            // Unity's null comparison also treats an already destroyed object as null, so an
            // entity that removed itself is skipped here.
            if(_reverseEntity != null) GameObject.Destroy(_reverseEntity.myGameObject);
        }
    }
}
