/*
 * Base for scene objects that follow a buff: Awake caches the GameObject and Transform, then calls
 * Init, and Update passes each frame's delta time to Tick.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Buff
{
	public abstract class EntityBase : MonoBehaviour
	{
		public abstract void Init ();

		public abstract void Tick (float deltaTime);

		private GameObject _myGameObject;

		public GameObject myGameObject {
			get {
				return _myGameObject;
			}
		}

		private Transform _myTransform;

		public Transform myTransform {
			get {
				return _myTransform;
			}
		}

		/// <summary>
		/// Assigned by the owning buff after instantiation, so it is still null while Init runs.
		/// </summary>
		public BuffBase buff;


		// Use this for initialization
		void Awake ()
		{
			this._myGameObject = this.gameObject;
			this._myTransform = _myGameObject.GetComponent<Transform> ();
			this.Init ();
		}
	
		// Update is called once per frame
		void Update ()
		{
			this.Tick (Time.deltaTime);
		}

	}

}
