/*
 * Shows one lobby slot: a nickname label, an arrow that marks the local player, and a static
 * display copy of the player's car model. AddCar creates a car prefab and strips it down to a
 * visual only. It disables physics and collision, destroys its effect, trigger and exhaust
 * objects, and moves it onto the NGUI layer under point. RemoveCar and SetNull return the slot to
 * an empty state with the "..." placeholder name.
 */
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.LANGame;
using Assets.Game.Scripts.Player;
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// LAN联机大厅里的玩家
    /// </summary>
    [AddComponentMenu("Game/UI/UILANLobbyPlayer")]
    public class UILANLobbyPlayer : UIBase
    {
        public UILANLobby uiLANLobby;
        public UILabel lab_Nickname;
        public GameObject arrow;
        public Transform point;

        [HideInInspector]
        public Controller car;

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
        /// 释放
        /// </summary>
        public override void Dispose()
        {

        }

        /// <summary>
        /// 添加车的模型
        /// </summary>
        public void AddCar(int index)
        {
            // A negative index means no car, and the current model, if any, is left unchanged.
            if (index < 0)
            {
                return;
            }
            // Removes any previous model first so the slot holds at most one car.
            RemoveCar();
            car = Object.Instantiate(GlobalRes.Instance.GetCarModel(index).prefab).GetComponent<Controller>();
            car.carAnimation.CrossFade("wait");
            // Gravity, kinematic mode and a disabled collider keep the model fixed in place and
            // out of the physics simulation.
            car.myRigidbody.useGravity = false;
            car.myRigidbody.isKinematic = true;
            car.myGameObject.GetComponent<Collider>().enabled = false;
            Transform t = car.myTransform.Find("collision");
            if (t != null)
            {
                Object.Destroy(t.gameObject);
            }
            t = car.myTransform.Find("effect");
            if (t != null)
            {
                Object.Destroy(t.gameObject);
            }
            // The result of Find is used without a check, so every car prefab must have a
            // "triggerpoint" child.
            Object.Destroy(car.myTransform.Find("triggerpoint").gameObject);
            for (int i = 0; i < car.exhausts.Length; i++)
            {
                Object.Destroy(car.exhausts[i].gameObject);
            }
            // Replaced with an empty array so later code that loops over exhausts does not reach
            // the destroyed particle systems.
            car.exhausts = new ParticleSystem[0];
            // Zero local position and rotation under point put the car exactly at the slot's
            // anchor.
            car.myTransform.parent = point;
            car.myTransform.localScale = Vector3.one;
            car.myTransform.localPosition = Vector3.zero;
            car.myTransform.localRotation = Quaternion.Euler(Vector3.zero);
            // The NGUI layer is applied to the car's transform so the UI camera renders it.
            UIManager.SetGameObjectLayer(car.myTransform, LayerMask.NameToLayer("NGUI"));
        }

        /// <summary>
        /// 移除车模型
        /// </summary>
        public void RemoveCar()
        {
            if (car != null)
            {
                Destroy(car.myGameObject);
            }
            car = null;
        }

        /// <summary>
        /// 设置昵称
        /// </summary>
        public void SetNickName(string nickname, bool isLocalPlayer)
        {
            arrow.SetActive(isLocalPlayer);
            lab_Nickname.text = nickname;
            lab_Nickname.color = isLocalPlayer ? Color.yellow : Color.white;
        }

        /// <summary>
        /// 设置为空
        /// </summary>
        public void SetNull()
        {
            RemoveCar();
            // "..." is the placeholder name for an empty slot; false hides the arrow and leaves
            // the name white.
            SetNickName("...", false);
        }
    }
}
