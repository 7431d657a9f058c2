/*
 * Draws one player slot in the room screen: either an empty state, or a player's name, status tip,
 * team flag and a 3D preview of their chosen car. Reset empties the slot, and Setup fills it from
 * synced player data. setShowCar replaces the preview car each time, turning a car prefab into a
 * still display model under showPoint. showCar is non-null only while a car is shown, which the
 * room screen uses to tell occupied slots from empty ones.
 */
using UnityEngine;
using Assets.Game.Scripts.TNetGame.Enumeration;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.Data;
using ELROREL.Core.Manager;
using ELROREL;


namespace Assets.Game.Scripts.UI.TNetGame
{
	/// <summary>
	/// 局域网对战游戏房间玩家界面。
	/// </summary>
	[AddComponentMenu("Game/UI/TNetGame/UITNetRoomPlayer")]
	public class UITNetRoomPlayer : UIBase
	{
		/// <summary>
		/// The slot number that the room screen matches against each player's slot.
		/// </summary>
		public int slot;

		public UILabel lab_Nickname;

		public UILabel lab_Tips;

		public UISprite sprite_Flag;

		public GameObject arrow;

		public GameObject flag;

		public Transform showPoint;

		/// <summary>
		/// The displayed car, or null when the slot is empty or the car ID was not found.
		/// </summary>
		public Controller showCar;


		#region UIBase

		/// <summary>
		/// 初始化界面。
		/// </summary>
		public override void Init()
		{

		}
		
		/// <summary>
		/// 重置界面
		/// </summary>
		public override void Reset()
		{
			setNobody();
		}

		protected void OnEnable()
		{
			if(showCar!=null)
			{
				// Switching the animation component off and on before the cross-fade restarts the
				// idle animation when the slot becomes active again.
				showCar.carAnimation.enabled=false;
				showCar.carAnimation.enabled=true;
				showCar.carAnimation.CrossFade("wait");
			}
		}

		/// <summary>
		/// 回收资源
		/// </summary>
		public override void Dispose()
		{

		}

		#endregion


		#region Methond

		/// <summary>
		/// 设置无人进入状态。
		/// </summary>
		private void setNobody()
		{
			lab_Nickname.text="...";
			lab_Nickname.color=Color.white;
			lab_Tips.text=string.Empty;

			arrow.SetActive(false);
			flag.SetActive(false);
			destroyShowCar();
		}

		/// <summary>
		/// 销毁展示汽车。
		/// </summary>
		private void destroyShowCar()
		{
			if(showCar!=null)
			{
				Destroy(showCar.myGameObject);
			}
			// Cleared even when nothing was destroyed, so the null checks here and in the room
			// screen always see an empty slot.
			showCar=null;
		}

		/// <summary>
		/// 设置展示汽车。
		/// </summary>
		private void setShowCar(int carID)
		{
			// The old car goes first so a slot holds at most one preview; an unknown car ID leaves
			// the slot with no car.
			destroyShowCar();

			Model.CarModel cm=GlobalRes.Instance.GetCarModel(carID);
			if(cm!=null)
			{
				showCar=Instantiate(cm.prefab).GetComponent<Controller>();
				// Moved to the NGUI layer so it is drawn with the interface.
				ELROREL.Core.Manager.UIManager.SetGameObjectLayer(showCar.myTransform,LayerMask.NameToLayer("NGUI"));

				// Physics is switched off so the preview stays where it is placed.
				showCar.myRigidbody.useGravity=false;
				showCar.myRigidbody.isKinematic=true;
				showCar.GetComponent<Collider>().enabled=false;
				Transform collision=showCar.myTransform.Find("collision");
				if(collision!=null)
				{
					Destroy(collision.gameObject);
				}
				Transform effect=showCar.myTransform.Find("effect");
				if(effect!=null)
				{
					Destroy(effect.gameObject);
				}
				// Unlike collision and effect, "triggerpoint" is looked up without a null check,
				// so the car prefab needs that child.
				Destroy(showCar.myTransform.Find("triggerpoint").gameObject);
				for(int i=0;i<showCar.exhausts.Length;i++)
				{
					Destroy(showCar.exhausts[i].gameObject);
				}
				// The exhaust array is emptied after its objects are destroyed, so it no longer
				// lists them.
				showCar.exhausts=new ParticleSystem[0];

				// Parented to showPoint and reset to its origin, rotation and unit scale so the
				// car sits exactly at the show point.
				showCar.myTransform.parent=showPoint;
				showCar.myTransform.localScale=Vector3.one;
				showCar.myTransform.localPosition=Vector3.zero;
				showCar.myTransform.localRotation=Quaternion.Euler(Vector3.zero);
				showCar.carAnimation.CrossFade("wait");
			}
		}

		/// <summary>
		/// 设置有玩家进入状态。
		/// </summary>
		public void Setup(bool isHosting,bool isMine,bool isTeamMode,string nickname,TNetTeamColor teamColor,int selectCarID,bool isReadyToStart)
		{
			// The host's tip always shows the host text; others show the ready text or "...".
			if(isHosting)
			{
				lab_Tips.text="("+LanguageHelper.Instance.GetString("HOST")+")";
			}
			else
			{
				string str=isReadyToStart?LanguageHelper.Instance.GetString("READY"):"...";
				lab_Tips.text="("+str+")";
			}
			// The local player's name and tip are tinted yellow.
			lab_Tips.color=isMine?Color.yellow:Color.white;
			lab_Nickname.text=nickname;
			lab_Nickname.color=isMine?Color.yellow:Color.white;

			arrow.SetActive(isMine);
			flag.SetActive(isTeamMode);
			sprite_Flag.spriteName=teamColor==TNetTeamColor.Red?"team_red":"team_blue";
			// Resizes the flag to the chosen sprite's own size.
			sprite_Flag.MakePixelPerfect();

			setShowCar(selectCarID);
		}

		#endregion
	}
}
