/*
 * Starts LAN discovery as a listener or a broadcaster through the DiscoveryHook on the same
 * object. It keeps one receivedDatas entry for each address heard. Each broadcast received
 * overwrites that address's data and time. Update drops entries not refreshed within TIMEOUT
 * seconds of unscaled time. Starting stops whatever is running and clears the list first, then
 * reports a failed start through onMessage.
 */
using System;
using System.Collections.Generic;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.LANGame.Hook;
using UnityEngine;

namespace Assets.Game.Scripts.LANGame
{
	/// <summary>
	/// 局域网发现（监听或广播，记录收到的地址，超时移除）
	/// </summary>
	[AddComponentMenu("Game/LANGame/LANDiscovery")]
	[RequireComponent(typeof(DiscoveryHook))]
	public class LANDiscovery : MonoBehaviour
	{
		/// <summary>
		/// 收到的广播
		/// </summary>
		public class ReceivedData
		{
			public string address;
			public string data;
			/// <summary>
			/// Time.unscaledTime when this address was last heard; Update compares it against
			/// TIMEOUT.
			/// </summary>
			public float time;
		}

		/// <summary>
		/// 地址超时时间（秒）：超过这个时间没有再收到广播的地址被移除
		/// </summary>
		public const float TIMEOUT = 3f;

		/// <summary>
		/// 收到的广播（每个地址一项）
		/// </summary>
		[NonSerialized]
		public List<ReceivedData> receivedDatas = new List<ReceivedData>();

		private DiscoveryHook _hook;
		private DiscoveryHook hook {
			get {
				if (_hook == null) {
					_hook = GetComponent<DiscoveryHook> ();
				}
				return _hook;
			}
		}

		/// <summary>
		/// 开始监听
		/// </summary>
		public void StartListen(Action onBegin, Action onEnd, Action<string> onMessage)
		{
			start (false, onBegin, onEnd, onMessage);
		}

		/// <summary>
		/// 开始广播
		/// </summary>
		public void StartBroadcast(Action onBegin, Action onEnd, Action<string> onMessage)
		{
			start (true, onBegin, onEnd, onMessage);
		}

		/// <summary>
		/// 停止监听或广播
		/// </summary>
		public void Stop()
		{
			// The hook is stopped only if it is running, but the list is cleared either way, so a
			// restart begins with no addresses.
			if (hook.running) {
				hook.StopBroadcast ();
			}
			receivedDatas.Clear ();
		}

		/// <summary>
		/// 地址在receivedDatas中的下标，没有则返回-1
		/// </summary>
		public int GetReceivedDatasIndex(string address)
		{
			for (int i = 0; i < receivedDatas.Count; i++) {
				if (receivedDatas [i].address == address) {
					return i;
				}
			}
			return -1;
		}

		void Update()
		{
			// Walks backwards so that RemoveAt does not shift entries not yet checked. Unscaled
			// time keeps expiry going while Time.timeScale is 0. For example, an entry stamped at
			// 10.0 is dropped once unscaledTime passes 13.0.
			for (int i = receivedDatas.Count - 1; i >= 0; i--) {
				if (Time.unscaledTime - receivedDatas [i].time > TIMEOUT) {
					receivedDatas.RemoveAt (i);
				}
			}
		}

		private void start(bool isServer, Action onBegin, Action onEnd, Action<string> onMessage)
		{
			onBegin ();
			// A listener may still be running (UILAN leaves it on into the lobby), and the discovery
			// refuses to start twice, so whatever runs is stopped first.
			Stop ();
			hook.onReceivedBroadcastHandler = onReceivedBroadcastHandler;
			// Short-circuits: if Initialize fails, neither start is tried and started stays false.
			bool started = hook.Initialize () && (isServer ? hook.StartAsServer () : hook.StartAsClient ());
			// onEnd runs whether or not the start succeeded, and before the error message is
			// shown.
			onEnd ();
			if (!started) {
				onMessage (LanguageHelper.Instance.GetString ("NETWORK ERROR"));
			}
		}

		private void onReceivedBroadcastHandler(string fromAddress, string data)
		{
			int index = GetReceivedDatasIndex (fromAddress);
			// A repeated address reuses its existing entry, so the list never holds the same
			// address twice.
			ReceivedData receivedData = index < 0 ? new ReceivedData () : receivedDatas [index];
			receivedData.address = fromAddress;
			receivedData.data = data;
			receivedData.time = Time.unscaledTime;
			if (index < 0) {
				receivedDatas.Add (receivedData);
			}
		}
	}
}
