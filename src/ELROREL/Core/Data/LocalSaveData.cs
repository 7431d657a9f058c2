/*
 * Keeps one string in PlayerPrefs under a single fixed key, so each SaveData call overwrites the
 * last value and GetDate reads it back.
 */
using UnityEngine;

namespace ELROREL.Core.Data
{
    /// <summary>
    /// 本地存储数据库
    /// </summary>
    public class LocalSaveData
    {
        /// <summary>
        /// 存储数据
        /// </summary>
        /// <param name="data"></param>
        public static void SaveData(string data)
        {
            PlayerPrefs.SetString("data", data);
            // Writes the prefs to storage now instead of waiting for the application to quit.
            PlayerPrefs.Save();
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        public static string GetDate()
        {
            string result = string.Empty;
            // Returns an empty string if nothing has been saved yet.
            result = PlayerPrefs.GetString("data", string.Empty);
            return result;
        }
    }
}
