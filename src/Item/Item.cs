/*
 * Pickup that hands a random effect to whichever player touches it, through ItemManager, and then
 * removes itself.
 */
using UnityEngine;
using ELROREL.Core.Manager;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.Data;

namespace Assets.Game.Scripts.Item
{
    [AddComponentMenu("Game/Item/Item")]
    [RequireComponent(typeof(Collider))]
    public class Item : ExtensionMonoBehaviour
    {
        /// <summary>
        /// Registering as the current item stops ItemManager from spawning another one until this
        /// one is picked up.
        /// </summary>
        private void Awake()
        {
            ItemManager.Instance.item = this;
        }

        private void OnTriggerEnter(Collider col)
        {
            PlayerObject player = PlayerObject.GetPlayerObjectFromCollider(col);

            if (player == null)
                return;

            // Disabling the collider first stops another trigger from firing before the deferred
            // Destroy takes effect.
            GetComponent<Collider>().enabled = false;

            Destroy(myGameObject);
            ItemManager.Instance.GetItem(player);
            // Clearing the reference lets the 30 second spawn countdown run again.
            ItemManager.Instance.item = null;
        }
    }
}
