/*
 * Data asset that describes one map: id, English name, Unity scene name, and a channel id and TNet
 * scene name.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.Model
{
    [CreateAssetMenu(fileName = "New Map Model", menuName = "Model/MapModel")]
    public class MapModel : ScriptableObject
    {
        public int id;
        public string name_EN;
        public string sceneName;

        public int channelID;
        public string tnetSceneName;
    }
}
