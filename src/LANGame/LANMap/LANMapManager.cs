/*
 * Holds the multiplayer map data: the camera rig, a center point and the player spawn points.
 * Other code reaches it through a static instance set in Awake, which also opens and resets the
 * in-game UI. GetBrushPoint returns a default BrushPoint, instead of throwing, when no instance
 * exists or the index is out of range.
 */
using Assets.Game.Scripts.LANGame.LANPlayer;
using UnityEngine;
using ELROREL.Core;
using ELROREL.Core.Utils;
using Assets.Game.Scripts.Map;
using Assets.Game.Scripts.Moudel;
using Assets.Game.Scripts.UI;

namespace Assets.Game.Scripts.LANGame.LANMap
{
	/// <summary>
	/// 多人模式地图管理器
	/// </summary>
	[AddComponentMenu("Game/LANGame/LANMap/LANMapManager")]
	public class LANMapManager : MonoBehaviour {

		private static LANMapManager _Instance;
		public static LANMapManager Instance { 
			get {
				return _Instance;
			} 
		}

		public LANMainCamera lanMainCamera;
		/// <summary>
		/// 中心点坐标
		/// </summary>
		public Vector3 centerPosition = Vector3.zero;
		public BrushPoint[] brushPlayerPoints = new BrushPoint[4];

		void Awake()
		{
			Debuger.Log ("[LANMapManager]: Awake");

			// If more than one manager wakes, the last one becomes the instance.
			_Instance = this;

			gbb.GetUIManager.OpenUI("UILANGame").GetComponent<UILANGame>().Reset();
		}

		public static BrushPoint GetBrushPoint(int index){
			// Index 4 with the default array of four is out of range, so it falls through to a new
			// BrushPoint.
			if (_Instance == null || index < 0 || index >= _Instance.brushPlayerPoints.Length) {
				return new BrushPoint ();
			}

			return _Instance.brushPlayerPoints [index];
		}
	}
}
