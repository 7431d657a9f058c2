/*
 * Unity NetworkDiscovery subclass that passes each received broadcast's sender address and data to
 * onReceivedBroadcastHandler, and drops the broadcast when no handler is set.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Game.Scripts.LANGame.Hook
{
    [AddComponentMenu("Game/LANGame/Hook/DiscoveryHook")]
    public class DiscoveryHook : NetworkDiscovery
    {
        public Action<string, string> onReceivedBroadcastHandler;

        public override void OnReceivedBroadcast(string fromAddress, string data)
        {
            if (onReceivedBroadcastHandler != null)
            {
                onReceivedBroadcastHandler(fromAddress, data);
            }
        }
    }
}
