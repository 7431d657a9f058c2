/*
 * Lazily created singleton that loads the Config/badword text resource as one regex pattern and
 * tests strings against it, ignoring case. Init must run before IsContainsBadWord, because the
 * pattern field stays null until then.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using ELROREL.Core;

namespace Assets.Game.Scripts.Data
{
    public class BadWordFilterHelper
    {
        static BadWordFilterHelper _Instance;
        private string _badWords;

        private BadWordFilterHelper( ) { }
        public static BadWordFilterHelper Instance
        {
            get
            {
                if( _Instance == null )
                {
                    _Instance = new BadWordFilterHelper( );
                }
                return _Instance;
            }
        }
        public void Init( )
        {
            Debuger.Log( "[BadWordFilterHelper]:Init" );

            // The file text is used as regex syntax without escaping, wrapped in one group.
            _badWords = "(" + Resources.Load<TextAsset>( "Config/badword" ).text + ")";
        }
        public bool IsContainsBadWord( string str )
        {
            return Regex.IsMatch( str , _badWords , RegexOptions.IgnoreCase );
        }
    }
}
