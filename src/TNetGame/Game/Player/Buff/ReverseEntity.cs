/*
 * Keeps its game object at the buff's player rigidbody position each frame, copying no rotation,
 * and destroys itself when the buff or its player is missing.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.Buff
{
    [AddComponentMenu("Game/TNetGame/Game/Player/Buff/ReverseEntity")]
    public class ReverseEntity : ExtensionMonoBehaviour
    {
        public BuffBase     buff;

        protected void Update()
        {
            if (buff != null && buff.tnetPlayer != null)
            {
                myTransform.position = buff.tnetPlayer.controller.myRigidbody.position;
            }
            else
            {
                Destroy(myGameObject);
            }
        }
    }
}
