/*
 * Maps the game's internal achievement keys to the identifiers used by Unity's Social API and uses
 * them to report progress, load earned achievements and show the platform's achievements screen.
 * The key table is filled in the constructor, so every lookup works from construction on. Showing
 * the UI goes through SocialManager authentication first, and only after a successful sign-in
 * builds the IAchievement objects, once, from the AchievementTableConfig item list.
 */
using GooglePlayGames;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Assets.Script.Plugin.Utilities ;

namespace Assets.ServiceSocial
{
    public class AchievementMgr
    {
        /// <summary>
        /// Internal key to Social API id, one entry per achievement in groups S01 to S05; Add
        /// throws on a repeated key, so each key may appear only once.
        /// </summary>
        private Dictionary<string, string> m_dicAchievementId;


        #region Variable

        /// <summary>
        /// Stays null until CreateAchievement runs, which AuthenticateCallBack uses to build it
        /// only once.
        /// </summary>
        private Dictionary<string, IAchievement> _achievementDic;

        #endregion

        #region Function

        public AchievementMgr()
        {
            InitAchievementID();
        }

        private void InitAchievementID()
        {
            m_dicAchievementId = new Dictionary<string, string>();
            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S01_NOLIVES" , "YOUR_ACHIEVEMENT_ID_01" );
            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S01_AFRICASDIAMOND" , "YOUR_ACHIEVEMENT_ID_02" );
            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S01_TOOSOON" , "YOUR_ACHIEVEMENT_ID_03" );
            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S01_DEADBEFORE6" , "YOUR_ACHIEVEMENT_ID_04" );

            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S02_IAMGOOD" , "YOUR_ACHIEVEMENT_ID_05" );
            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S02_ICEANDFIRE" , "YOUR_ACHIEVEMENT_ID_06" );
            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S02_NOLAB" , "YOUR_ACHIEVEMENT_ID_07" );
            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S02_WARFARE" , "YOUR_ACHIEVEMENT_ID_08" );

            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S03_USELESSGOVERNMENT" , "YOUR_ACHIEVEMENT_ID_09" );
            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S03_MONOPOLY" , "YOUR_ACHIEVEMENT_ID_10" );
            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S03_BIGBROTHER" , "YOUR_ACHIEVEMENT_ID_11" );
            m_dicAchievementId.Add("CW_ACHIEVEMENT_S03_NOCOP" , "YOUR_ACHIEVEMENT_ID_12") ;

            m_dicAchievementId.Add( "CW_ACHIEVEMENT_S04_IBEATYOUINDREAM" , "YOUR_ACHIEVEMENT_ID_13" ) ;
            m_dicAchievementId.Add("CW_ACHIEVEMENT_S04_NOMOREHERO" , "YOUR_ACHIEVEMENT_ID_14");
            m_dicAchievementId.Add("CW_ACHIEVEMENT_S04_ORLANDOKILLER" , "YOUR_ACHIEVEMENT_ID_15");
            m_dicAchievementId.Add("CW_ACHIEVEMENT_S04_AWAREOFNOTHING" , "YOUR_ACHIEVEMENT_ID_16");

            m_dicAchievementId.Add("CW_ACHIEVEMENT_S05_MONEYISEVERYTHING" , "YOUR_ACHIEVEMENT_ID_17");
            m_dicAchievementId.Add("CW_ACHIEVEMENT_S05_SHIPPERS" , "YOUR_ACHIEVEMENT_ID_18");
            m_dicAchievementId.Add("CW_ACHIEVEMENT_S05_SHELTERBUILDER" , "YOUR_ACHIEVEMENT_ID_19");
            m_dicAchievementId.Add("CW_ACHIEVEMENT_S05_SPECULATOR", "YOUR_ACHIEVEMENT_ID_20");
        }

        /// <summary>
        /// Unknown keys give string.Empty instead of a KeyNotFoundException; for example
        /// "CW_ACHIEVEMENT_S01_NOLIVES" gives "YOUR_ACHIEVEMENT_ID_01".
        /// </summary>
        public string GetAchievementID(string strAchievementID)
        {
            if (false == m_dicAchievementId.ContainsKey(strAchievementID))
            {
                return string.Empty;
            }
            return m_dicAchievementId[strAchievementID];
        }

        /// <summary>
        /// Replaces any earlier dictionary. Dictionary.Add throws if two table items resolve to the
        /// same id, which also happens when two items have keys missing from the map.
        /// </summary>
        public void CreateAchievement()
        {
            _achievementDic = new Dictionary<string, IAchievement>();

            var list = Singleton<AchievementTableConfig>.Instance.GetItemList();

            foreach (var item in list)
            {
                IAchievement achievement = Social.CreateAchievement();
                achievement.id = GetAchievementID(item.AchievementID);

                _achievementDic.Add(achievement.id, achievement);
            }
        }
        /// <summary>
        /// Returns the list at once; entries are added only when Social.LoadAchievements runs its
        /// callback, and nothing is added when the local user is not signed in.
        /// </summary>
        public List<string> LoadAchievements()
        {
            List<string> achiList = new List<string>();
            if (Social.localUser.authenticated)
            {
                Social.LoadAchievements((IAchievement[] achievements) =>
                {
                    if (achievements.Length > 0)
                    {
                        Debug.Log("Got " + achievements.Length + " achievement instances");
                        
                        string myachievements = "My achievements:\n";
                        foreach (IAchievement achievement in achievements)
                        {
                            myachievements +=
                                "\t" + achievement.id +
                                " " + achievement.percentCompleted +
                                " " + achievement.completed +
                                " " + achievement.lastReportedDate + "\n";
                            // Reverse lookup over every pair, turning a returned platform id back
                            // into internal keys; an id absent from the map adds nothing.
                            achiList.AddRange(m_dicAchievementId.Where(pair => pair.Value == achievement.id).Select(pair => pair.Key));
                        }
                    }
                });                
            }
            return achiList;


        }

        /// <summary>
        /// The key is translated before reporting, and the id is logged even when the user is not
        /// signed in and nothing is sent.
        /// </summary>
        public void ReportProgress(string achievementID, double progress)
        {
            var strQQQ = GetAchievementID(achievementID);
            Debug.Log("ReportProgress AchievementID = "+strQQQ);
            if (Social.localUser.authenticated)
            {
                // No completion callback is passed, so success or failure of the report is not
                // observed here.
                Social.ReportProgress(strQQQ, progress, null);
            }    
        }

        /// <summary>
        /// Authentication comes first, so the UI appears only from the callback after a successful
        /// sign-in.
        /// </summary>
        public void ShowAchievementsUI()
        {
            Debug.Log("ShowAchievementsUI");
            SocialManager.Instance.Authenticate(AuthenticateCallBack);
        }

        /// <summary>
        /// A failed sign-in shows nothing and leaves the achievement dictionary unbuilt.
        /// </summary>
        private void AuthenticateCallBack(bool bSuccess)
        {
            if (!bSuccess)
            {
                return;
            }
            if (null == _achievementDic)
            {
                CreateAchievement();
            }
            Social.ShowAchievementsUI();
        }
        #endregion
    }
}
