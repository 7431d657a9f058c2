using UnityEngine;

using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Player;

namespace Assets.Game.Scripts.Map
{
    /// <summary>
    /// Plays an optional sound and spawns an optional effect at a point. Each is skipped when its
    /// asset is unassigned.
    /// </summary>
    [AddComponentMenu("Game/Map/TriggerCollision")]
    [RequireComponent(typeof(Collider))]
    public class TriggerCollision : MonoBehaviour
    {
        public AudioClip soundCollison;
        public GameObject effectCollison;

        public void CreateEffect(Controller controller)
        {
            // Uses the controller's rigidbody position, not its transform.
            this.CreateEffect(controller.myRigidbody.position);
        }
        public void CreateEffect(Vector3 position)
        {
            if (soundCollison != null)
            {
                ELROREL.Core.gbb.GetSoundManager.PlayEF(soundCollison, ELROREL.Core.gbb.GetRandomPitch(0.2f), 1);
            }
            if (effectCollison != null)
            {
                Instantiate(effectCollison, position, Quaternion.identity);
            }
        }
    }
}
