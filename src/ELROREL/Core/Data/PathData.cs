/*
 * Holds three folder path constants, each ending in a slash so a file name can be appended
 * directly.
 */
using UnityEngine;

namespace ELROREL.Core.Data
{
    /// <summary>
    /// 路径数据
    /// </summary>
    public class PathData
    {
        public const string SOUND_PATH = "Sound/";             // 声音路径
        public const string UI_PATH = "UI/";                   // UI预设路径
        public const string CONFIG_PATH = "Config/";           // 配置文件路径
    }
}
