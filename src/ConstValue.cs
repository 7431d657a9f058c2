/*
 * Shared game constants, plus two helpers: a wait-time table and a random default nickname.
 */
using UnityEngine;

namespace Assets.Game.Scripts
{
    public class ConstValue
    {
        public const int CARBOX_PRICE = 300;  //车的价格
        public const int GOLDBOX_NUMBER_BIG = 200;//金箱子数量
        public const int RESURRECTION_PRICE = 100;//复活价格
        /// <summary>
        /// The wait in minutes doubles per step: 1 gives 15, 3 gives 60 and 6 gives 480. Any other
        /// number, including 0 or a negative, falls to 960.
        /// </summary>
        public static int GetNextIntervalMinute( int number )
        {
            //1 - 15;2 - 30;3 - 60;4 - 120;5 - 240;6 - 480;其他 - 960
            switch( number )
            {
                case 1:
                    return 15;
                case 2:
                    return 30;
                case 3:
                    return 60;
                case 4:
                    return 120;
                case 5:
                    return 240;
                case 6:
                    return 480;
                default:
                    return 960;
            }
        }

        public static string GetRandomNickname( )
        {
            // Random.Range with int bounds excludes 10, so each of the four digits is 0 to 9, e.g.
            // P0427.
            return "P" + Random.Range( 0 , 10 ).ToString( ) + Random.Range( 0 , 10 ).ToString( ) + Random.Range( 0 , 10 ).ToString( ) + Random.Range( 0 , 10 ).ToString( );
        }
    }
}
