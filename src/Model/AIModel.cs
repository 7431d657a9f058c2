/*
 * Data asset of AI tuning: body mass, whether item discovery is on, and min/max ranges for wait,
 * find and collision times. Computer has fields with the same names.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Scripts.Model
{
    [CreateAssetMenu(fileName = "New AI Model", menuName = "Model/AIModel")]
    public class AIModel : ScriptableObject
    {
        public float mass;
        public bool isNeedDiscoveryItem;
        public float waitMinTime;
        public float waitMaxTime;
        public float findMinTime;
        public float findMaxTime;
        public float collisionMinTime;
        public float collisionMaxTime;
    }
}
