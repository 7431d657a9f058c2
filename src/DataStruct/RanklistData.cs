/*
 * Container for four leaderboard lists and four user entries, all filled at construction so no
 * slot is null.
 */
using System.Collections.Generic;

namespace Assets.Game.Scripts.DataStruct
{
    public class RanklistData
    {
        public List<UserRankData>[] ranklists;
        public UserRankData[] users;

        public RanklistData( )
        {
            ranklists = new List<UserRankData>[4];
            for( int i = 0; i < ranklists.Length; i++ )
            {
                ranklists[i] = new List<UserRankData>( );
            }
            // users starts as four entries with an empty nickname and value, matching the lists in
            // count.
            users = new UserRankData[4];
            for( int i = 0; i < users.Length; i++ )
            {
                users[i] = new UserRankData( string.Empty , string.Empty );
            }
        }
    }
}
