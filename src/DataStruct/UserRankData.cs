/*
 * One leaderboard row: a nickname and its value, with the value kept as a string.
 */
namespace Assets.Game.Scripts.DataStruct
{
    public class UserRankData
    {
        public string nickname;
        public string value;
        public UserRankData( string nickname , string value )
        {
            this.nickname = nickname;
            this.value = value;
        }
    }
}
