/*
 * Plain data for a leaderboard: rows with rank, score, player name, player-or-friend type and two
 * indices.
 */
namespace NowhereProphet.Progress
{
    public class Leaderboard
    {
        public enum PlayerType
        {
            Player,
            Friend,
        }

        public class Row
        {
            public int rank;
            public int score;
            public string player;
            public PlayerType type;
            public int convoyIndex;
            public int classIndex;
        }

        public Row[] rows;
    }
}
