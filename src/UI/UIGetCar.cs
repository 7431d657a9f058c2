/*
 * Presents a newly obtained car. Show spawns the car's prefab under showPosition at zero scale
 * with its physics, collision, effect, trigger and exhaust parts removed, then plays sound,
 * particles and a tween. Update grows the car to full size and keeps it spinning, and a click on
 * the panel closes it.
 */
using UnityEngine;
using Assets.Game.Scripts.Model;
using ELROREL.Core;
using ELROREL.Core.Manager;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Player;

namespace Assets.Game.Scripts.UI
{
	[AddComponentMenu("Game/UI/UIGetCar")]
	public class UIGetCar : UIBase
	{
		public AudioSource myAudioSource;
		
		public ParticleSystem myParticleSystem;
		
		public UIPlayTween myPlayTween;
		
		public UILabel lab_Name;
		
		public Vector3 scale;
		
		public float rotate;
		
		public Transform showPosition;
		
		/// <summary>
		/// Car currently on display; Show destroys the previous one before creating the next.
		/// </summary>
		private Controller _car;
		
		
		public override void Init ()
		{
			myPlayTween.resetOnPlay = true;
			// The whole panel is the click target, so a tap anywhere closes it.
			UIEventListener.Get(myGameObject).onClick += onClickHandler;
		}
		
		public override void Reset ()
		{
		}
		
		/// <summary>
		/// Grows by scale per second until x reaches 1, then snaps to exactly one; only x is
		/// tested. For example, scale (2,2,2) reaches full size in 0.5 s. Rotation continues every
		/// frame at rotate degrees per second about Y.
		/// </summary>
		private void Update()
		{
			if(_car != null){
				if(_car.myTransform.localScale.x < 1.0f){
					_car.myTransform.localScale += scale * Time.deltaTime;
					if(_car.myTransform.localScale.x > 1.0f){
						_car.myTransform.localScale = Vector3.one;
					}
				}
				_car.myTransform.Rotate(new Vector3(0,rotate * Time.deltaTime,0));
			}
		}

		public void Show(CarModel model)
		{
			lab_Name.text = LanguageHelper.Instance.GetString(model.name_EN);
			
			if(_car != null){
				Destroy(_car.myGameObject);
			}
			
			_car = Instantiate(GlobalRes.Instance.GetCarModel(model.id).prefab).GetComponent<Controller>();
			
			// Puts the car and its children on the NGUITop layer.
			UIManager.SetGameObjectLayer(_car.myTransform,LayerMask.NameToLayer("NGUITop"));
			
			// Kinematic, gravity-free and with its collider off, the display car neither falls nor
			// gets pushed.
			_car.myRigidbody.useGravity = false;
			_car.myRigidbody.isKinematic = true;
			_car.GetComponent<Collider>().enabled = false;
			Transform col = _car.myTransform.Find("collision");
			if(col != null){
				Destroy(col.gameObject);
			}
			Transform eff = _car.myTransform.Find("effect");
			if(eff != null){
				Destroy(eff.gameObject);
			}
			// Unlike collision and effect, triggerpoint is not null-checked, so every car prefab
			// shown here needs that child.
			Destroy(_car.myTransform.Find("triggerpoint").gameObject);
			
			for(int i = 0; i < _car.exhausts.Length; i++){
				Destroy(_car.exhausts[i].gameObject);
			}
			// Replaced with an empty array so the controller holds no references to the destroyed
			// exhaust systems.
			_car.exhausts = new ParticleSystem[0];
			
			_car.myTransform.parent = showPosition;
			// Zero scale lets Update grow the car into view.
			_car.myTransform.localScale = Vector3.zero;
			_car.myTransform.localPosition = Vector3.zero;
			_car.myTransform.localRotation = Quaternion.Euler(Vector3.zero);
			
			myAudioSource.Play();
			myParticleSystem.Play();
			myPlayTween.Play(true);
		}
		
		private void onClickHandler(GameObject go)
		{
			gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
		}
		
		public override void Dispose ()
		{
			UIEventListener.Get(myGameObject).onClick -= onClickHandler;
		}
	}
}
