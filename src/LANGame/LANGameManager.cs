/*
 * Runs the networked match clock and ends the match. On the server only, Update counts whole
 * seconds down in the synced gameTime. At zero it sorts a copy of the static players list by
 * score, marks each player inactive, and sends the nicknames and scores to every client. Each
 * client then closes the game UI and opens the result screen with its own nickname marked. The
 * static _Instance set in Awake lets GetGameTime read the clock without a reference and return 0
 * when there is none.
 */
using System.Collections.Generic;
using Assets.Game.Scripts.LANGame.LANPlayer;
using Assets.Game.Scripts.UI;
using UnityEngine;
using UnityEngine.Networking;
using ELROREL.Core;

namespace Assets.Game.Scripts.LANGame
{
	/// <summary>
	/// 局域网游戏管理器（游戏场景中）：服务器计时，时间到后把结果发给所有玩家
	/// </summary>
	[AddComponentMenu("Game/LANGame/LANGameManager")]
	public class LANGameManager : NetworkBehaviour
	{
		/// <summary>
		/// 所有玩家
		/// </summary>
		public static List<LANPlayerObject> players = new List<LANPlayerObject> ();

		private static LANGameManager _Instance;

		private static Camera _MainCamera;
		public static Camera MainCamera {
			get {
				if (_MainCamera == null) {
					_MainCamera = Camera.main;
				}
				return _MainCamera;
			}
		}

		/// <summary>
		/// 游戏剩余时间（秒），服务器每秒减一
		/// </summary>
		[SyncVar]
		public int gameTime = 180;

		private float _tickTimer;
		private bool _isGameOver;

		void Awake()
		{
			_Instance = this;
		}

		void Update()
		{
			// Clients only read the synced gameTime; once the game is over the countdown stops, so
			// gameOver runs a single time.
			if (!isServer || _isGameOver) {
				return;
			}
			_tickTimer += Time.deltaTime;
			if (_tickTimer >= 1f) {
				// Subtracting 1 instead of resetting keeps the leftover fraction. For example,
				// frames of 0.6 and 0.6 give one tick with 0.2 carried over.
				_tickTimer -= 1f;
				gameTime--;
				if (gameTime <= 0) {
					gameOver ();
				}
			}
		}

		/// <summary>
		/// 获取游戏剩余时间（秒）
		/// </summary>
		public static int GetGameTime()
		{
			return _Instance == null ? 0 : _Instance.gameTime;
		}

		private void gameOver()
		{
			_isGameOver = true;
			// Sorting a copy leaves the shared players list in its own order.
			List<LANPlayerObject> list = new List<LANPlayerObject> (players);
			list.Sort (LANPlayerObject.CompareScore);
			string[] nicknames = new string[list.Count];
			string[] scores = new string[list.Count];
			for (int i = 0; i < list.Count; i++) {
				list [i].active = false;
				nicknames [i] = list [i].nickname;
				scores [i] = list [i].score.ToString ();
			}
			CallRpc_GameOver (nicknames, scores);
		}

		/// <summary>
		/// 游戏结束：关闭游戏界面，显示结果
		/// </summary>
		[ClientRpc]
		public void Rpc_GameOver(string[] nicknames, string[] scores)
		{
			// Stays empty if no player on this client is the local one.
			string selfNickname = string.Empty;
			for (int i = 0; i < players.Count; i++) {
				if (players [i].isLocalPlayer) {
					selfNickname = players [i].nickname;
				}
			}
			UILANGame.DestroyUILANGame ();
			gbb.GetUIManager.OpenUI ("UILANResult").GetComponent<UILANResult> ().Reset (nicknames, scores, selfNickname);
		}

		public void CallRpc_GameOver(string[] nicknames, string[] scores)
		{
			SendRPCInternal ("Rpc_GameOver", nicknames, scores);
		}
	}
}
