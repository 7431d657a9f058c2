/*
 * A visual component that each frame copies position and rotation from its buff's player
 * rigidbody, and destroys its own game object once the buff or that buff's player is missing.
 */
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game.Player.Buff
{
    [AddComponentMenu("Game/TNetGame/Game/Player/Buff/PowerEntity")]
    public class PowerEntity : ExtensionMonoBehaviour
    {
        public BuffBase     buff;

        protected void Update()
        {
            if (buff != null && buff.tnetPlayer != null)
            {
                myTransform.position = buff.tnetPlayer.controller.myRigidbody.position;
                myTransform.rotation = buff.tnetPlayer.controller.myRigidbody.rotation;
            }
            else
            {
                Destroy(myGameObject);
            }
        }
    }
}
