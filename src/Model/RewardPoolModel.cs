/*
 * Data asset holding the array of ids that make up a reward pool.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Game.Scripts.Model
{
    [CreateAssetMenu(fileName = "New Reward Pool Model", menuName = "Model/RewardPoolModel")]
    public class RewardPoolModel : ScriptableObject
    {
        public int[] ids;
    }
}
