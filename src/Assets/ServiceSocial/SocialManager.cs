/*
 * Singleton that makes Google Play Games the active Unity social platform and creates the
 * achievement and leaderboard managers and a child Facebook component. It also runs guarded player
 * sign-in. Authenticate allows one pending sign-in, shows a loading panel and gives up after 8
 * seconds via Update. ProcessAuthentication handles both the real result and that timeout.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Assets.Script.Localization;
using Assets.Script.UI;
using Assets.Script.Manager;

namespace Assets.ServiceSocial 
{
	public class SocialManager : MonoBehaviour 
	{
		private static SocialManager _instance = null;
		public static SocialManager Instance
		{
			get { return _instance; }
		}
		
		public ISocialPlatform ActivePlatform 
		{ 
			get { return Social.Active; }
		}

		public ILocalUser LocalUser
		{
			get { return Social.localUser; }
		}

		public CWFacebook facebook;
		public LeaderboardMgr leaderboard;
		public AchievementMgr achievement;

		#region Unity Functions
		/// <summary>
		/// A later duplicate destroys its whole GameObject, so Instance keeps returning the first.
		/// </summary>
		void Awake()
		{
			if (_instance)
			{
				Destroy(gameObject);
				return;
			}
			_instance = this;
		}
		// Use this for initialization
		public void Initialize () 
		{
			// The config must be set before Activate makes Play Games the Social.Active platform
			// that LocalUser then uses.
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
				.Build();

			// NOTE: Enter the configuration once so all later calls to this will have the configuration set.
			PlayGamesPlatform.InitializeInstance(config);
			// recommended for debugging:
			PlayGamesPlatform.DebugLogEnabled = true;
			// Activate the Google Play Games platform
			PlayGamesPlatform.Activate();

			achievement = new AchievementMgr();
			leaderboard = new LeaderboardMgr();

			GameObject obj = new GameObject();
			obj.name = "Facebook";
			obj.transform.SetParent(this.gameObject.transform);
			facebook = obj.AddComponent<CWFacebook>();
			facebook.Initialize();

			// Startup sign-in whose result is only printed, without the timeout or the loading
			// panel.
			LocalUser.Authenticate((bool o) =>
			{
				print("Authenticate" + o);
			});
		}

		/// <summary>
		/// Non-null while a sign-in is pending. It makes Authenticate return early and arms the
		/// timeout in Update.
		/// </summary>
		private Action<bool> mAuthenticateCallBack;

		public void Authenticate(Action<bool> callBack)
		{
			if (mAuthenticateCallBack != null)
			{
				return;
			}
			
			Debug.Log ("Authenticate Start");
			if (Application.internetReachability == NetworkReachability.NotReachable) 
			{
				UIGeneralManager.MessageBox(LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), LocalizationManager.Instance.GetText("LOC_IAP_Exception_01"), EMBButton.OK);
				if (callBack != null)
					callBack.Invoke(false);
				return;
			}

			UIGeneralManager.Instance.ShowPanel(UIPanelType.Ingame_loading, true);

			mAuthenticateCallBack = callBack;
			mBreakAuthenticate = false;
			LocalUser.Authenticate(ProcessAuthentication);
			mAuthStartTime = Time.time;
		}

		private bool mBreakAuthenticate = false;
		private float mAuthStartTime = 0f;

		/// <summary>
		/// Example: a sign-in started at 10.0 s is reported as failed on the first frame after 18.0
		/// s. The break flag is then set, so a late real result is only tracked.
		/// </summary>
		void Update()
		{
			if (mAuthenticateCallBack != null && (Time.time - mAuthStartTime) > 8f)
			{
				ProcessAuthentication(false);
				mBreakAuthenticate = true;
			}
		}

		private void ProcessAuthentication(bool success) 
		{	
			Dictionary<DataTrack.EDataTrackType, object> parameter = new Dictionary<DataTrack.EDataTrackType, object>();
			if (success) 
			{
				parameter.Add(DataTrack.EDataTrackType.Result, "SUCCESS");

			} 
			else 
			{
				parameter.Add(DataTrack.EDataTrackType.Result, "FAILURE");
			}
			DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.GooglePlay, parameter);
		
			// After a timeout only the DataTrack event is recorded, because the panel, message box
			// and caller were already handled.
			if (mBreakAuthenticate)
				return;
			
			UIGeneralManager.Instance.ShowPanel(UIPanelType.Ingame_loading, false);

			if (success) 
			{
				string userInfo = "Username: " + LocalUser.userName +
					"\nUser ID: " + LocalUser.id + 
					"\nIsUnderage: " + LocalUser.underage;
				Debug.Log ("Authenticate success!! " + userInfo);
			} 
			else 
			{
				UIGeneralManager.MessageBox(LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), LocalizationManager.Instance.GetText("LOC_Facebook_Error"), EMBButton.OK);
				Debug.Log ("Authenticate Failed!!");
			}

			if (mAuthenticateCallBack != null)
			{
				// Cleared before invoking, so the callback can start a new Authenticate and the
				// timeout stops firing.
				Action<bool> theCall = mAuthenticateCallBack;
				mAuthenticateCallBack = null;
				theCall.Invoke(success);
				Debug.Log ("Authenticate call back finished");
			}
		}
		#endregion
	}
}
