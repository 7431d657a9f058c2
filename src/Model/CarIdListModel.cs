/*
 * Data asset holding a plain array of car ids, created from the asset menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Assets.Game.Scripts.Model
{
    [CreateAssetMenu(fileName = "New Car Id List Model", menuName = "Model/CarIdListModel")]
    public class CarIdListModel : ScriptableObject
    {
        public int[] ids;
    }
}
