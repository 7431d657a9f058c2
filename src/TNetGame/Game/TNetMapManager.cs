using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game
{
    [AddComponentMenu("Game/TNetGame/Game/TNetMapManager")]
    public class TNetMapManager : ExtensionMonoBehaviour
    {
        /// <summary>
        /// Squared distance of 1000 units, kept squared so no square root is needed.
        /// </summary>
        public const float SQR_MAX_BOUNDARY = 1000000;

        /// <summary>
        /// 地图中心点
        /// </summary>
        public PositionPoint centerPoint;

        /// <summary>
        /// 玩家出生位置
        /// </summary>
        public PositionPoint[] playerBuildPoints = new PositionPoint[4];
        /// <summary>
        /// Only valid after Init; weights edited later are not summed in until Init runs again.
        /// </summary>
        public int playerBuildPointsTotalWeight;

        /// <summary>
        /// 道具出生位置
        /// </summary>
        public PositionPoint[] itemBuildPoints = new PositionPoint[4];
        public int itemBuildPointsTotalWeight;

        /// <summary>
        /// Awake时调用：初始化数据
        /// </summary>
        public void Init()
        {
            //玩家出生位置总权重初始化
            playerBuildPointsTotalWeight = 0;
            // Every slot must be assigned; a null entry throws here.
            for (int i = 0; i < playerBuildPoints.Length; i++)
            {
                playerBuildPointsTotalWeight += playerBuildPoints[i].weight;
            }

            //道具出生位置总权重初始化
            itemBuildPointsTotalWeight = 0;
            for (int i = 0; i < itemBuildPoints.Length; i++)
            {
                itemBuildPointsTotalWeight += itemBuildPoints[i].weight;
            }
        }

        #region 玩家出生位置

        /// <summary>
        /// 根据索引获取玩家出生位置
        /// </summary>
        public PositionPoint GetPlayerBuildPointByIndex(int index)
        {
            // An out-of-range index, such as slot 0 minus one, falls back to the map centre.
            if (index < 0 || index >= playerBuildPoints.Length)
            {
                return centerPoint;
            }
            return playerBuildPoints[index];
        }

        /// <summary>
        /// 随机获取玩家出生位置（根据索引）
        /// </summary>
        public PositionPoint RandomGetPlayerBuildPointByIndex()
        {
            if (playerBuildPoints.Length == 0)
            {
                return centerPoint;
            }
            return playerBuildPoints[Random.Range(0, playerBuildPoints.Length)];
        }

        /// <summary>
        /// 随机获取玩家出生位置（根据权重）
        /// </summary>
        public PositionPoint RandomGetPlayerBuildPointByWeight()
        {
            // The roll covers 1 to total inclusive; for weights 1 and 3 the first point gets 1
            // (1 of 4 rolls) and the second 2..4 (3 of 4). A point of weight 0 is never picked.
            int random = Random.Range(1, playerBuildPointsTotalWeight + 1);
            int weight = 0;
            for (int i = 0; i < playerBuildPoints.Length; i++)
            {
                weight += playerBuildPoints[i].weight;
                if (random <= weight)
                {
                    return playerBuildPoints[i];
                }
            }
            // Reached only when the array is empty or every weight is 0, because the roll never
            // exceeds the summed total.
            return centerPoint;
        }
        #endregion

        #region 道具出生位置

        /// <summary>
        /// 根据索引获取道具出生位置
        /// </summary>
        public PositionPoint GetItemBuildPointByIndex(int index)
        {
            if (index < 0 || index >= itemBuildPoints.Length)
            {
                return centerPoint;
            }
            return itemBuildPoints[index];
        }

        /// <summary>
        /// 随机获取道具出生位置（根据索引）
        /// </summary>
        public PositionPoint RandomGetItemBuildPointByIndex()
        {
            if (itemBuildPoints.Length == 0)
            {
                return centerPoint;
            }
            return itemBuildPoints[Random.Range(0, itemBuildPoints.Length)];
        }

        /// <summary>
        /// 随机获取道具出生位置（根据权重）
        /// </summary>
        public PositionPoint RandomGetItemBuildPointByWeight()
        {
            // Same roll as the player points: weights 1 and 3 give the first point 1 of 4 rolls.
            int random = Random.Range(1, itemBuildPointsTotalWeight + 1);
            int weight = 0;
            for (int i = 0; i < itemBuildPoints.Length; i++)
            {
                weight += itemBuildPoints[i].weight;
                if (random <= weight)
                {
                    return itemBuildPoints[i];
                }
            }
            return centerPoint;
        }
        #endregion
    }
}
