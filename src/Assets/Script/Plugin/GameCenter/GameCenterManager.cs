/*
 * A single-instance MonoBehaviour that signs the local user in through Unity's Social API and,
 * once signed in, loads the scores of one leaderboard and logs them. Awake keeps the first
 * instance and destroys the GameObject of any later one, and OnDestroy clears the static reference
 * only when the surviving instance goes. Initialize starts the chain: the authentication callback
 * HandleAuthenticated, then DoLeaderboard, then DidLoadLeaderboard when scores arrive.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Assets.Script.Plugin.GameCenter
{
    public class GameCenterManager : MonoBehaviour
    {
        private static GameCenterManager _instance;
        /// <summary>
        /// Null before any instance has run Awake and again after that instance is destroyed.
        /// </summary>
        public static GameCenterManager Instance
        {
            get
            {
                return _instance;
            }
        }

        private ILeaderboard m_Leaderboard;
        private IAchievement m_Achievement;

        void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
        }

        void OnDestroy()
        {
            // The check stops a destroyed duplicate from clearing the reference held by the
            // surviving instance.
            if (_instance == this)
                _instance = null;
        }

        public void Initialize()
        {
            Social.localUser.Authenticate(HandleAuthenticated);
        }

        /// <summary>
        /// Only a successful sign-in goes on to load the leaderboard; a failure is logged and
        /// nothing else happens.
        /// </summary>
        public void HandleAuthenticated(bool success)
        {
            if (success)
            {
                Debug.Log("Authenticate success!!");
                string status = "Username: " + Social.localUser.userName +
                    "\nUser ID: " + Social.localUser.id +
                    "\nIsUnderage: " + Social.localUser.underage;
                Debug.Log(status);
                DoLeaderboard();
            }
            else
            {
                Debug.Log("Failed Authenticate!!");
            }
        }

        void DoLeaderboard()
        {
            m_Leaderboard = Social.CreateLeaderboard();
            m_Leaderboard.id = "CW_LEADERBOARD_DIFFICULTY";

            // Loading is asynchronous; m_Leaderboard must stay set until DidLoadLeaderboard runs,
            // because that method reads scores from it.
            m_Leaderboard.LoadScores(result => DidLoadLeaderboard(result));
        }

        void DidLoadLeaderboard(bool result)
        {
            Debug.Log("Received " + m_Leaderboard.scores.Length + " scores");
            foreach (IScore score in m_Leaderboard.scores)
                Debug.Log(score);
        }

        /// <summary>
        /// Creates an achievement object, marks it fully complete and reports it, logging whether
        /// the report succeeded.
        /// </summary>
        void DoAchievement()
        {
            m_Achievement = Social.CreateAchievement();
            m_Achievement.id = string.Empty;
            m_Achievement.percentCompleted = 100;
            m_Achievement.ReportProgress(result =>
                {
                    if (result)
                        Debug.Log("Successfully reported progress");
                    else
                        Debug.Log("Failed to report progress");
                });
        }

    }
}
