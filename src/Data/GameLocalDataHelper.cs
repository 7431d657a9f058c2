/*
 * Lazily created singleton that owns the single GameLocalData instance and keeps it in PlayerPrefs
 * as JSON under the key _data. Read must run before data is used, since data is null until then.
 * Save writes whatever data holds and then calls PlayerPrefs.Save to persist it.
 */
using System;
using System.Text;
using UnityEngine;
using ELROREL.Core;

namespace Assets.Game.Scripts.Data
{
    public class GameLocalDataHelper
    {
        static GameLocalDataHelper _Instance;

        private GameLocalData _data;

        private GameLocalDataHelper( ) { }

        public static GameLocalDataHelper Instance
        {
            get
            {
                if( _Instance == null )
                {
                    _Instance = new GameLocalDataHelper( );
                }
                return _Instance;
            }
        }

        public GameLocalData data
        {
            get { return _data; }
        }

        public void Read( )
        {
            Debuger.Log( "[GameLocalData]:Read" );

            // Defaults are created first, so a missing key, an empty string or a failed parse
            // still leaves a usable object.
            _data = new GameLocalData( );
            string json = PlayerPrefs.GetString( "_data" );
            Debuger.Log( "[GameLocalData]:" + json );
            if( !string.IsNullOrEmpty( json ) )
            {
                try
                {
                    _data = JsonUtility.FromJson<GameLocalData>( json );
                }
                catch( Exception ex )
                {
                    // On a parse error, _data keeps the defaults built above, so the stored
                    // progress is not loaded.
                    Debuger.LogWarning( "[GameLocalData]:Read Error >>>" + ex );
                }
            }
            // Language 0 means not chosen yet. Chinese system languages pick cn and every other
            // language picks en; the choice is stored at the next Save.
            if( _data.language == 0 )//未初始化语言进行处理
            {
                _data.language = (Application.systemLanguage == SystemLanguage.Chinese ||
                    Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                    Application.systemLanguage == SystemLanguage.ChineseTraditional)
                    ? (int)GameLanguageType.cn : (int)GameLanguageType.en;
            }
            Debuger.Log( "[GameLocalData]:Read Complete" );
        }

        public void Save( )
        {
            Debuger.Log( "[GameLocalData]:Save" );

            // Skipped when Read has not run, so nothing is written over the stored JSON.
            if( _data != null )
            {
                try
                {
                    string json = JsonUtility.ToJson( _data );
                    Debuger.Log( "[GameLocalData]:" + json );
                    PlayerPrefs.SetString( "_data" , json );
                    PlayerPrefs.Save( );
                }
                catch( Exception ex )
                {
                    Debuger.LogWarning( "[GameLocalData]:Save Error >>>" + ex );
                }
            }

            Debuger.Log( "[GameLocalData]:Save Complete" );
        }
    }
}
