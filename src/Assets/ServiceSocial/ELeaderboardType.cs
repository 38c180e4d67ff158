/*
 * One leaderboard per scenario and difficulty, numbered from 1: scenario n easy is 3n−2, normal
 * 3n−1, hard 3n, so scenario 2 normal is 5; SUM is one past the last board.
 */
namespace Assets.ServiceSocial
{
    public enum ELeaderboardType
    {
        SCENARIO1_EASY = 1,
        SCENARIO1_NORMAL = 2,
        SCENARIO1_HARD = 3,

        SCENARIO2_EASY = 4,
        SCENARIO2_NORMAL = 5,
        SCENARIO2_HARD = 6,

        SCENARIO3_EASY = 7,
        SCENARIO3_NORMAL = 8,
        SCENARIO3_HARD = 9,

        SCENARIO4_EASY = 10,
        SCENARIO4_NORMAL = 11,
        SCENARIO4_HARD = 12,

        SCENARIO5_EASY = 13,
        SCENARIO5_NORMAL = 14,
        SCENARIO5_HARD = 15,

        SUM = 16
    }
}
