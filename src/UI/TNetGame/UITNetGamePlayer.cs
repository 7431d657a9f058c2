/*
 * Shows a floating marker over one networked player by projecting the player's rigidbody position
 * into UI space on each physics step. When that point leaves the box framed by the parent UI's up,
 * down, left and right anchors, the marker hides the nickname, clamps itself to the box edge and
 * shows a rotated arrow. UITNetGame.CreateUITNetGamePlayer instantiates it and calls
 * Reset(UITNetGame, TNetPlayer), which FixedUpdate depends on. The marker destroys its own
 * GameObject once its player reference is null.
 */
using Assets.Game.Scripts.TNetGame;
using Assets.Game.Scripts.TNetGame.Enumeration;
using Assets.Game.Scripts.TNetGame.Game.Player;
using TNet;
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI.TNetGame
{
    [AddComponentMenu("Game/UI/TNetGame/UITNetGamePlayer")]
    public class UITNetGamePlayer : UIBase
    {
        /// 去其父级
        public UITNetGame uiTNetGame;

        public TNetPlayer tnetPlayer;

        public UILabel lab_Nickname;

        public UISprite spr_Team;

        public GameObject gam_Team;

        public Transform tran_Arrow;

        public GameObject info;
        public GameObject arrow;

        /// 临时变量
        private Vector3 _tempPosition;
        private Vector3 _tempTargetPosition;

        public override void Init()
        {

        }

        public override void Reset()
        {

        }

        /// <summary>
        /// Parents the marker under the HUD and places it at the player's projected position right
        /// away, so it starts in the right spot before the first FixedUpdate.
        /// </summary>
        public void Reset(UITNetGame uiTNetGame, TNetPlayer tnetPlayer)
        {
            this.uiTNetGame = uiTNetGame;
            this.tnetPlayer = tnetPlayer;

            myTransform.parent = uiTNetGame.myTransform;

            myTransform.localScale = Vector3.one;
            myTransform.position = UIManager.WorldPositionToUIPosition(tnetPlayer.controller.myRigidbody.position, TNetGameManager.MainCamera);

            lab_Nickname.text = tnetPlayer.tno.owner.name;

            info.SetActive(true);
            arrow.SetActive(false);

            UpdateTeam();
        }

        public override void Dispose()
        {

        }

        protected void FixedUpdate()
        {
            if (tnetPlayer != null)
            {
                _tempPosition = UIManager.WorldPositionToUIPosition(tnetPlayer.controller.myRigidbody.position, TNetGameManager.MainCamera);

                // The y and x axes are clamped separately, so a player beyond both a side and the
                // top lands in the box corner.
                if (_tempPosition.y > uiTNetGame.up.position.y || _tempPosition.y < uiTNetGame.down.position.y || _tempPosition.x > uiTNetGame.right.position.x || _tempPosition.x < uiTNetGame.left.position.x)
                {
                    info.SetActive(false);
                    arrow.SetActive(true);

                    if (_tempPosition.y > uiTNetGame.up.position.y)
                    {
                        _tempPosition.y = uiTNetGame.up.position.y;
                    }
                    else if (_tempPosition.y < uiTNetGame.down.position.y)
                    {
                        _tempPosition.y = uiTNetGame.down.position.y;
                    }

                    if (_tempPosition.x > uiTNetGame.right.position.x)
                    {
                        _tempPosition.x = uiTNetGame.right.position.x;
                    }
                    else if (_tempPosition.x < uiTNetGame.left.position.x)
                    {
                        _tempPosition.x = uiTNetGame.left.position.x;
                    }

                    // The clamped point becomes a vector in the x-z plane so that LookRotation's
                    // yaw gives its angle from the y axis, and the negated yaw becomes the arrow's
                    // z rotation. For x 1 and y 0 the yaw is 90, giving a z rotation of -90; for x
                    // 0 and y 1 it is 0.
                    _tempTargetPosition = new Vector3(_tempPosition.x, 0f, _tempPosition.y);

                    tran_Arrow.rotation = Quaternion.Euler(0, 0, -Quaternion.LookRotation(_tempTargetPosition).eulerAngles.y);
                }
                else
                {
                    info.SetActive(true);
                    arrow.SetActive(false);
                }

                myTransform.position = _tempPosition;
            }
            else
            {
                // Once tnetPlayer is null, the marker removes itself.
                MonoBehaviour.Destroy(myGameObject);
            }
        }

        /// <summary>
        /// In TeamMode the badge shows team_red for a Red player and team_blue for any other team;
        /// in MeleeMode it is hidden.
        /// </summary>
        public void UpdateTeam()
        {
            if (TNetGameManager.GetGameMode() == TNetGameMode.MeleeMode)
            {
                gam_Team.SetActive(false);
            }

            if (TNetGameManager.GetGameMode() == TNetGameMode.TeamMode)
            {
                gam_Team.SetActive(true);

                if (tnetPlayer != null)
                {
                    spr_Team.spriteName = tnetPlayer.team == TNetTeamColor.Red ? "team_red" : "team_blue";
                }
            }
        }
    }
}
