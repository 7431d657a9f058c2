/*
 * Shows a floating nickname that follows one player's car on screen. Each fixed step it projects
 * the car's rigidbody position into UI space and clamps it to the rectangle given by UILANGame's
 * left, right, up and bottom transforms. When the car is off screen, the nickname is swapped for
 * an arrow pinned to the edge and pointed toward the car. Once playerObject becomes null, the
 * marker destroys its own GameObject.
 */
using Assets.Game.Scripts.LANGame;
using Assets.Game.Scripts.LANGame.LANPlayer;
using UnityEngine;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// LAN联机玩家界面
    /// </summary>
    [AddComponentMenu("Game/UI/UILANPlayer")]
    public class UILANPlayer : UIBase
    {
        public UILabel lab_Nickname;
        public GameObject gam_Nickname;
        public GameObject gam_Arrow;
        public Transform tran_Arrow;

        public UILANGame uiLANGame;
        public LANPlayerObject playerObject;           //玩家物体

        /// <summary>
        /// Working copy of the projected, clamped UI position, reused each step.
        /// </summary>
        private Vector3 _position;

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {

        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {

        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset(UILANGame uiLANGame, LANPlayerObject playerObject)
        {
            this.uiLANGame = uiLANGame;
            this.playerObject = playerObject;
            lab_Nickname.text = playerObject.nickname;
            gam_Nickname.SetActive(true);
            gam_Arrow.SetActive(false);
            // Places the marker at once so it does not show at its spawn position for the first
            // step; playerObject.controller must already exist.
            myTransform.position = UIManager.WorldPositionToUIPosition(playerObject.controller.myRigidbody.position, LANGameManager.MainCamera);
        }

        /// <summary>
        /// 释放
        /// </summary>
        public override void Dispose()
        {

        }

        /// <summary>
        /// FixedUpdate
        /// </summary>
        private void FixedUpdate()
        {
            if (playerObject != null)
            {
                _position = UIManager.WorldPositionToUIPosition(playerObject.controller.myRigidbody.position, LANGameManager.MainCamera);
                // Bit flags: 1 = left, 2 = right, 4 = above, 8 = below; horizontal and vertical
                // add, so only 0, 1, 2, 4, 5, 6, 8, 9 and 10 can occur.
                uint inScreenState = 0;
                if (_position.x < uiLANGame.left.position.x)
                {
                    inScreenState = 1;
                    _position.x = uiLANGame.left.position.x;
                }
                else if (_position.x > uiLANGame.right.position.x)
                {
                    inScreenState = 2;
                    _position.x = uiLANGame.right.position.x;
                }
                if (_position.y > uiLANGame.up.position.y)
                {
                    inScreenState += 4;
                    _position.y = uiLANGame.up.position.y;
                }
                else if (_position.y < uiLANGame.bottom.position.y)
                {
                    inScreenState += 8;
                    _position.y = uiLANGame.bottom.position.y;
                }
                if (inScreenState != 0)
                {
                    // activeSelf checks avoid calling SetActive again each step when nothing has
                    // changed.
                    if (gam_Nickname.activeSelf)
                    {
                        gam_Nickname.SetActive(false);
                    }
                    if (!gam_Arrow.activeSelf)
                    {
                        gam_Arrow.SetActive(true);
                    }
                    // Angles are z rotations with 0 pointing up; e.g. a car above and to the left
                    // gives 1 + 4 = 5, which is 45 degrees, turning the arrow up-left.
                    switch (inScreenState)
                    {
                        case 1:
                            //左
                            setArrowAngle(90.0f);
                            break;
                        case 2:
                            //右
                            setArrowAngle(270.0f);
                            break;
                        case 4:
                            //上
                            setArrowAngle(0.0f);
                            break;
                        case 8:
                            //下
                            setArrowAngle(180.0f);
                            break;
                        case 5:
                            //上左
                            setArrowAngle(45.0f);
                            break;
                        case 9:
                            //下左
                            setArrowAngle(135.0f);
                            break;
                        case 6:
                            //上右
                            setArrowAngle(315.0f);
                            break;
                        case 10:
                            //下右
                            setArrowAngle(225.0f);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    if (!gam_Nickname.activeSelf)
                    {
                        gam_Nickname.SetActive(true);
                    }
                    if (gam_Arrow.activeSelf)
                    {
                        gam_Arrow.SetActive(false);
                    }
                }
                // Inside the bounds this is the exact projected point; outside, it is the clamped
                // edge point.
                myTransform.position = _position;
            }
            else
            {
                Destroy(myGameObject);
            }
        }

        /// <summary>
        /// 设置箭头角度
        /// </summary>
        private void setArrowAngle(float angle)
        {
            tran_Arrow.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
    }
}
