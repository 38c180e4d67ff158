using GooglePlayGames;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Assets.ServiceSocial
{
#if ZERO_BASED_LEADERBOARD_TYPE // left out: ELeaderboardType.cs holds the copy whose values the callers compute
    public enum ELeaderboardType
    {
        SCENARIO1_EASY = 0,
        SCENARIO1_NORMAL,
        SCENARIO1_HARD,

        SCENARIO2_EASY,
        SCENARIO2_NORMAL,
        SCENARIO2_HARD,

        SCENARIO3_EASY,
        SCENARIO3_NORMAL,
        SCENARIO3_HARD,

        SCENARIO4_EASY,
        SCENARIO4_NORMAL,
        SCENARIO4_HARD,

        SCENARIO5_EASY,
        SCENARIO5_NORMAL,
        SCENARIO5_HARD,
    }
#endif

    public class LeaderboardMgr
    {
        private Dictionary<ELeaderboardType, string> m_dicLeaderBoardId;

        #region Variable
        private Dictionary<ELeaderboardType, ILeaderboard> _multiLeaderboard;

        #endregion

        #region Function

        public LeaderboardMgr()
        {
            InitLeaderboardID();
        }

        private void InitLeaderboardID()
        {
            m_dicLeaderBoardId = new Dictionary<ELeaderboardType, string>();
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO1_EASY, "YOUR_LEADERBOARD_ID_01");
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO1_NORMAL, "YOUR_LEADERBOARD_ID_02");
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO1_HARD, "YOUR_LEADERBOARD_ID_03");

            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO2_EASY, "YOUR_LEADERBOARD_ID_04");
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO2_NORMAL, "YOUR_LEADERBOARD_ID_05");
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO2_HARD, "YOUR_LEADERBOARD_ID_06");

            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO3_EASY, "YOUR_LEADERBOARD_ID_07");
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO3_NORMAL, "YOUR_LEADERBOARD_ID_08");
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO3_HARD, "YOUR_LEADERBOARD_ID_09");

            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO4_EASY, "YOUR_LEADERBOARD_ID_10");
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO4_NORMAL, "YOUR_LEADERBOARD_ID_11");
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO4_HARD, "YOUR_LEADERBOARD_ID_12");

            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO5_EASY, "YOUR_LEADERBOARD_ID_13");
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO5_NORMAL, "YOUR_LEADERBOARD_ID_14");
            m_dicLeaderBoardId.Add(ELeaderboardType.SCENARIO5_HARD, "YOUR_LEADERBOARD_ID_15");
        }

        public string GetLeaderboardID(ELeaderboardType type)
        {
            if (false == m_dicLeaderBoardId.ContainsKey(type))
            {
                return string.Empty;
            }
            return m_dicLeaderBoardId[type];
        }
        private void CreateLeaderboard()
        {
            _multiLeaderboard = new Dictionary<ELeaderboardType, ILeaderboard>();

            for (int i = (int)ELeaderboardType.SCENARIO1_EASY; i < 16; ++i )
            {
                ELeaderboardType type = (ELeaderboardType)i ;
                ILeaderboard leaderboard = Social.CreateLeaderboard();
                leaderboard.id = GetLeaderboardID(type) ;

                _multiLeaderboard.Add(type, leaderboard);
            }
        }


        public void ShowLeaderboardUI()
        {
            Debug.Log("ShowLeaderboardUI");
            SocialManager.Instance.Authenticate(AuthenticateCallBack);
        }

        private void AuthenticateCallBack(bool success)
        {
            if (!success)
            {
                return;
            }
            if (null == _multiLeaderboard)
            {
                CreateLeaderboard();
            }
            Social.ShowLeaderboardUI();
        }

        public void ReportScore(long score, ELeaderboardType type)
        {
            string id = GetLeaderboardID(type) ;
            if (Social.localUser.authenticated)
            {
                Social.ReportScore(score, id, null);
            }
        }
        #endregion

    }
}
