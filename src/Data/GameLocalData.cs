/*
 * Player save record: settings, currency, stats, owned cars, gold box timing and per-mode best
 * results, together with the defaults a new player starts from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Scripts.Data
{
    /// <summary>
    /// Serializable with public fields so JsonUtility can turn it to and from the JSON string that
    /// GameLocalDataHelper keeps in PlayerPrefs.
    /// </summary>
    [Serializable]
    public class GameLocalData
    {
        /// <summary>
        /// Starting value of bestTimeOccupyMode, set in the constructor while the other best
        /// results start at 0.
        /// </summary>
        public const int DEFAULT_BEST_TIME_OCCUPY_MODE = 9999;

        public int language;            //语言配置(0:尚未初始化语言)
        public bool isEnableListener;   //开启监听
        public bool isEnableShadow;     //开启阴影
        public int controlMode;         //操作模式
        public int guid;                //唯一序列号
        public int gold;                //金币
        public int bestScore;           //最高分数
        public int games;               //游戏总场次
        public int deaths;              //死亡次数
        public int kills;               //击杀人数
        public int selectCarID;         //当前使用的ID
        public List<int> ownedCarIDs;   //已拥有的car
        public int getGoldBoxNumber;    //当前领取小金箱子数量
        public long nextGetGoldBoxTime; //下次领取金箱子时间
        public string nickname;         //昵称
        public int bestScoreCollectionMode;//收集模式最高分
        public int bestScoreDestroyMode;   //破坏模式最高分
        public int bestScoreOccupyMode;    //占领模式最高分
        public int bestTimeOccupyMode;     //占领模式最高时间
        public int debris;              //碎片数量
        public GameLocalData( )
        {
            language = 0;
            isEnableListener = true;
            isEnableShadow = true;
            controlMode = 1;//默认为滑动
            guid = 0;
            gold = 0;
            bestScore = 0;
            games = 0;
            deaths = 0;
            kills = 0;

            // Starts at -1 even though car 1 is already owned, so no ID is selected yet.
            selectCarID = -1;
            ownedCarIDs = new List<int>( );
            ownedCarIDs.Add( 1 );//白色的车为默认拥有的
            getGoldBoxNumber = 0;
            nextGetGoldBoxTime = 0;
            // Each new instance draws a fresh random nickname from ConstValue.
            nickname = ConstValue.GetRandomNickname( );

            bestScoreCollectionMode = 0;
            bestScoreDestroyMode = 0;
            bestScoreOccupyMode = 0;
            bestTimeOccupyMode = DEFAULT_BEST_TIME_OCCUPY_MODE;

            debris = 0;
        }
    }
}
