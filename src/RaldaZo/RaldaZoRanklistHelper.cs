/*
 * Client for an online ranking service. It keeps the player's device id and nickname, sends the
 * local best scores for four boards in one HTTP GET, and parses the XML reply into four top lists
 * plus the player's own entry on each board. Init must run first, because the request uses the
 * identifier and nickname that Init loads. The nickname and the rename count persist in
 * PlayerPrefs.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using ELROREL.Core;

using UnityEngine;
using Assets.Game.Scripts.DataStruct;
using System.Collections.Generic;
using Assets.Game.Scripts.Data;

namespace Assets.Game.Scripts.RaldaZo
{
    public class RaldaZoRanklistHelper
    {
        /// <summary>
        /// Created lazily on the first read of Instance. The private constructor leaves Instance as
        /// the only way to get one.
        /// </summary>
        private static RaldaZoRanklistHelper _Instance;

        private RaldaZoRanklistHelper()
        {
        }

        public static RaldaZoRanklistHelper Instance
        {
            get 
            {
                if(_Instance == null)
                {
                    _Instance = new RaldaZoRanklistHelper();
                }
                return _Instance;
            }
        }
        ///////////////////////////////////////////////

        public string identifier;
        /// <summary>
        /// Loaded by ReadLocalData. It is URL-escaped into the request and stored under the key
        /// "raldazo_Nickname".
        /// </summary>
        public string raldazo_Nickname;
        /// <summary>
        /// Number of nickname resets, kept in PlayerPrefs and starting at 0 when none is stored.
        /// </summary>
        public int raldazo_ResetNicknameTimes;

        public void Init()
        {
            identifier = SystemInfo.deviceUniqueIdentifier;
            Debuger.Log("[RaldaZoRanklistHelper]: Init: identifier = " + identifier);
            ReadLocalData();
            // Writing straight after reading saves a newly generated nickname. Without this, the
            // next launch would roll a different one.
            WriteLocalData();
        }

        /// <summary>
        /// The ranking request carries the nickname and the four local bests, so reporting is that
        /// request; the callback gets whether the server answered.
        /// </summary>
        public void ReportScore(Action<bool> callback = null)
        {
            UpdateRanklist((result, data) =>
            {
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>
        /// Blocks the calling thread until the reply arrives, because GetResponse is synchronous.
        /// The callback runs on the same thread before the method returns. On any exception the
        /// callback still gets ranklistData, which may be partly filled, along with a result of
        /// false.
        /// </summary>
        public void UpdateRanklist(Action<bool, RanklistData> callback = null)
        {
            bool result = true;
            RanklistData ranklistData = new RanklistData();
            string html = string.Empty;
            // The server address is the setting RANK_SERVER_URL when it is set. The nickname is
            // URL-escaped because players can type spaces or symbols. The four scores are the local
            // bests (occupy: the best time), which the server keeps per board.
            string server = Environment.GetEnvironmentVariable("RANK_SERVER_URL");
            // The local best record supplies the four score parameters appended to the query
            // below.
            GameLocalData best = GameLocalDataHelper.Instance.data;
            string url = (string.IsNullOrEmpty(server) ? "http://ranking.example:7079/RankService.ashx" : server) + "?act=a&userId=" + identifier + "&" + "userName=" + WWW.EscapeURL(raldazo_Nickname) 
                + "&eScore=" + best.bestScore + "&dScore=" + best.bestScoreDestroyMode + "&cScore=" + best.bestScoreCollectionMode + "&oScore=" + best.bestTimeOccupyMode;

            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Method = "GET";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                using (Stream responseStream = response.GetResponseStream())
                {
                    StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8);
                    html = streamReader.ReadToEnd();
                    streamReader.Close();
                    responseStream.Close();
                }
                response.Close();

                XmlDocument xd = new XmlDocument();
                // A null resolver stops the parser from loading any external DTD or entity that
                // the reply refers to.
                xd.XmlResolver = null;
                xd.LoadXml(html);
                XmlElement root = xd.DocumentElement;

                // Board slots 0 to 3 follow the query's e, d, c, o order: bestScore, destroy,
                // collection and occupy. If a board element is missing, getRanklistData gets null
                // and throws, and the catch below handles it.
                ranklistData.ranklists[0] = getRanklistData((XmlElement)root.SelectSingleNode("eRank"));
                ranklistData.ranklists[1] = getRanklistData((XmlElement)root.SelectSingleNode("dRank"));
                ranklistData.ranklists[2] = getRanklistData((XmlElement)root.SelectSingleNode("cRank"));
                ranklistData.ranklists[3] = getRanklistData((XmlElement)root.SelectSingleNode("oRank"));

                // The player's own rank on each board is optional. When it is absent, that slot
                // keeps whatever RanklistData's constructor put there.
                XmlElement eUserRankXe = (XmlElement)root.SelectSingleNode("eUserRank/rank");
                if (eUserRankXe != null)
                {
                    ranklistData.users[0] = getUserRankData(eUserRankXe);
                }
                XmlElement dUserRankXe = (XmlElement)root.SelectSingleNode("dUserRank/rank");
                if (dUserRankXe != null)
                {
                    ranklistData.users[1] = getUserRankData(dUserRankXe);
                }
                XmlElement cUserRankXe = (XmlElement)root.SelectSingleNode("cUserRank/rank");
                if (cUserRankXe != null)
                {
                    ranklistData.users[2] = getUserRankData(cUserRankXe);
                }
                XmlElement oUserRankXe = (XmlElement)root.SelectSingleNode("oUserRank/rank");
                if (oUserRankXe != null)
                {
                    ranklistData.users[3] = getUserRankData(oUserRankXe);
                }
            }
            catch (Exception ex)
            {
                result = false;
                Debuger.Log("[RaldaZoRanklistHelper]: UpdateRanklist:" + ex.ToString());
            }

            if (callback != null)
            {
                callback(result, ranklistData);
            }
        }

        public void ReadLocalData()
        {
            raldazo_Nickname = PlayerPrefs.GetString("raldazo_Nickname");
            if (string.IsNullOrEmpty(raldazo_Nickname))
            {
                // A missing nickname becomes "MT" followed by six digits from 0 to 9, for example
                // "MT042917".
                raldazo_Nickname = "MT";
                for (int i = 0; i < 6; i++)
                {
                    raldazo_Nickname += UnityEngine.Random.Range(0, 10).ToString();
                }
            }
            raldazo_ResetNicknameTimes = PlayerPrefs.GetInt("raldazo_ResetNicknameTimes", 0);
        }

        public void WriteLocalData()
        {
            PlayerPrefs.SetString("raldazo_Nickname", raldazo_Nickname);
            PlayerPrefs.SetInt("raldazo_ResetNicknameTimes", raldazo_ResetNicknameTimes);
        }

        /// <summary>
        /// Converts each child node of a board element into an entry and returns an empty list when
        /// the board has no children.
        /// </summary>
        private List<UserRankData> getRanklistData(XmlElement xe)
        {
            List<UserRankData> l = new List<UserRankData>();
            
            if (xe.HasChildNodes)
            {
                foreach (XmlNode item in xe.ChildNodes)
                {
                    l.Add(getUserRankData((XmlElement)item));
                }
            }
            return l;
        }
        private UserRankData getUserRankData(XmlElement xe)
        {
            // The entry takes the element's text and its "value" attribute. GetAttribute returns
            // an empty string when the attribute is absent.
            return new UserRankData(xe.InnerText, xe.GetAttribute("value"));
        }

    }
}
