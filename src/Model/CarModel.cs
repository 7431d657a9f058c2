/*
 * Data asset that describes one car: id, English name, star level, debris, product id, a TNet
 * path, and separate prefabs for local and LAN play.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Game.Scripts.Item;

namespace Assets.Game.Scripts.Model
{
    [CreateAssetMenu(fileName = "New Car Model", menuName = "Model/CarModel")]
    public class CarModel : ScriptableObject
    {
        public int id;
        public string name_EN;

        public int starLevel;
        public int debris;
        public string productID;

        public GameObject prefab;
        public GameObject prefab_LAN;

        public string path_TNet;
    }
}
