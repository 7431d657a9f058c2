/*
 * Lazily created singleton that loads the Config/language text resource into a key-to-text table
 * and answers lookups. GetString depends on the language in GameLocalDataHelper, so that data must
 * be read first. GetCN reads the table whatever the language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using ELROREL.Core;

namespace Assets.Game.Scripts.Data
{
    public class LanguageHelper
    {
        static LanguageHelper _Instance;
        private Dictionary<string, string> _multLanguagePack;

        private LanguageHelper( ) { }

        public static LanguageHelper Instance
        {
            get
            {
                if( _Instance == null )
                {
                    _Instance = new LanguageHelper( );
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init( )
        {
            Debuger.Log( "[LanguageHelper]: >>>>>>>>>>>>>>>>>>>>>>>Init" );

            _multLanguagePack = new Dictionary<string, string>( );
            //解析数据
            TextAsset asset = Resources.Load<TextAsset>( "Config/language" );
            // Each line is split on '|': the first part is the key and the second is the text, and
            // any part after a second '|' is dropped. Every line, including an empty one, needs a
            // '|', because arr[1] is read unconditionally.
            using( MemoryStream ms = new MemoryStream( asset.bytes ) )
            {
                StreamReader sr = new StreamReader( ms , Encoding.UTF8 );
                string line;
                while( ( line = sr.ReadLine( ) ) != null )
                {
                    string[] arr = line.Split( new char[] { '|' } );
                    // The first line for a key wins; later lines with the same key are only
                    // logged.
                    if( !_multLanguagePack.ContainsKey( arr[0] ) )
                    {
                        _multLanguagePack.Add( arr[0] , arr[1] );
                        Debuger.Log( arr[0] + " | " + arr[1] );
                    }
                    else
                    {
                        Debuger.Log( arr[0] + "(key repeat)" );
                    }
                }
                sr.Close( );
                ms.Close( );
            }

            Debuger.Log( "[LanguageHelper]: >>>>>>>>>>>>>>>>>>>>>>>Complete" );
        }

        /// <summary>
        /// 获取字符
        /// </summary>
        public string GetString( string key )
        {
            // For en, or any value at or below it, the key itself is returned. For other languages
            // it returns the table text, or None when the key is missing or Init has not run.
            if( GameLocalDataHelper.Instance.data.language <= (int)GameLanguageType.en )
                return key;

            if( _multLanguagePack != null && _multLanguagePack.ContainsKey( key ) )
            {
                return _multLanguagePack[key];
            }
            return "None";
        }

        public string GetCN( string key )
        {
            if( _multLanguagePack != null && _multLanguagePack.ContainsKey( key ) )
            {
                return _multLanguagePack[key];
            }
            return "无";
        }
    }
}
