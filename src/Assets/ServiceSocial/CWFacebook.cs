/*
 * Wraps the Facebook Unity SDK for login, logout and sharing, and reports results to DataTrack and
 * the message box. Initialize must run first, because it allocates a screen-sized texture and
 * calls FB.Init. Login results go either to a caller-supplied callback such as
 * ShareAfterAutoLogin, or through the _HandleResult wrappers into _CallbackSuccess.
 * _CallbackSuccess sorts each result as error, cancelled, success or empty. Sharing posts a feed
 * link, and a successful share then uploads the captured screenshot to the user's photos.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;
using UnityEngine;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.UI;

namespace Assets.ServiceSocial
{
	public class CWFacebook : MonoBehaviour 
	{
		/// <summary>
		/// Parameterless action that _CallbackSuccess runs only for a successful result with a
		/// non-empty raw response.
		/// </summary>
		private delegate void OnCallbackSuccess();

		private Texture2D LastResponseTexture { get; set; }

		public string Status { get; private set; }
		public string LastResponse { get; private set; }
		
		/// <summary>
		/// Read from the SDK on every access rather than cached here.
		/// </summary>
		public bool IsLogin 
		{ 
			get { return FB.IsLoggedIn; }
		}

		/// <summary>
		/// Created once in Initialize at the screen size of that moment; _TakeScreenshot fills it
		/// and _callbackSuccess_Share encodes it.
		/// </summary>
		private Texture2D screenshotTex = null;
		private string sAppId = "YOUR_FACEBOOK_APP_ID";
		/// <summary>
		/// Captured in Initialize, so the texture and the ReadPixels rectangle stay the same size
		/// even if the screen size changes later.
		/// </summary>
		private int width;
		private int height;

		public void Initialize() 
		{
			width = Screen.width;
			height = Screen.height;
			screenshotTex = new Texture2D (width, height, TextureFormat.RGB24, false);

			// Completion arrives later in _OnInitComplete; _OnHideUnity receives the SDK's
			// game-visibility notifications.
			FB.Init(_OnInitComplete, _OnHideUnity, null);

			Status = "FB.Init() called with " + FB.AppId;

			Debug.Log(Status);	
		}
		
		/// <summary>
		/// Always asks for publish permission; without a callback, the result goes to
		/// _HandleResultLogin, which tracks a login on success.
		/// </summary>
		public void Login(FacebookDelegate<ILoginResult> loginCallback = null)
		{
			_CallFBLoginForPublish(loginCallback);

			Status = "Login called";
			
			// Login is asynchronous, so the token logged here is whatever existed before the
			// result arrives.
			Debug.Log(Status + " | " + AccessToken.CurrentAccessToken);
		}
		
		public void Logout()
		{
			FB.LogOut();
			
			Status = "Logout called";
			
			Debug.Log(Status);
		}

		/// <summary>
		/// The coroutine waits for the end of the frame, so the feed share below starts before the
		/// pixels are read. Passing false means the coroutine only captures and does not upload.
		/// </summary>
		public void Screenshot()
		{
			StartCoroutine (_TakeScreenshot(false));

			_OnShareLinkWithoutScreenshot ();
		}
		
		/// <summary>
		/// When not logged in, the SocialShare panel is shown instead of sharing.
		/// </summary>
		public void Share()
		{
			if (FB.IsLoggedIn == true) 
			{
				this.Screenshot();
			} else
			{
				// Facebook分享
				UIGeneralManager.Instance.ShowPanel(UIPanelType.SocialShare, true);
			}
		}

		/// <summary>
		/// A successful login goes straight on to sharing through ShareAfterAutoLogin.
		/// </summary>
		public void OnLoginAndShare()
		{
			this.Login (ShareAfterAutoLogin);
		}

		#region Callbacks
		private void _OnInitComplete()
		{
			Status = "Success - Check log for details";
			
			LastResponse = "Success Response: OnInitComplete Called\n";
			
			string logMessage = string.Format("OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",FB.IsLoggedIn,FB.IsInitialized);
			
			Debug.Log(logMessage);
			
			if(AccessToken.CurrentAccessToken != null)
			{
				Debug.Log(AccessToken.CurrentAccessToken.ToString());
			}
		}
		
		private void _OnHideUnity(bool isGameShown)
		{
			Status = "Success - Check log for details";
			
			LastResponse = string.Format("Success Response: OnHideUnity Called {0}\n",isGameShown);
			
			Debug.Log("Is game shown: " + isGameShown);
		}

		/// <summary>
		/// Mirrors _CallbackSuccess, but on success it also shares and syncs
		/// GameSettings.IsFacebookConnected. A cancellation syncs that flag too. Errors show a
		/// message box chosen by network reachability.
		/// </summary>
		private void ShareAfterAutoLogin(ILoginResult result)
		{
			// Add DataTrack
			Dictionary<DataTrack.EDataTrackType, object> parameter = new Dictionary<DataTrack.EDataTrackType, object>();
			if (result.Cancelled) 
			{
				parameter.Add(DataTrack.EDataTrackType.Result, "USER_CANCELED");
			} 
			else if (!String.IsNullOrEmpty(result.Error) || result == null) 
			{
				parameter.Add(DataTrack.EDataTrackType.Result, "FAILURE");
			}
			else 
			{
				parameter.Add(DataTrack.EDataTrackType.Result, "SUCCESS");
			}
			// The tracking event is sent before any branching, so each call logs one outcome.
			DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.Facebook, parameter);

			if (result == null)
			{
				LastResponse = "Null Response\n";
				Debug.Log(LastResponse);
				return;
			}
			
			// Some platforms return the empty string instead of null.
			if (!String.IsNullOrEmpty(result.Error))
			{
				Status = "Error - Check log for details";
				LastResponse = "Error Response:\n" + result.Error;

				string debugInfo = string.Format("ShareAfterAutoLogin: Time: {0}", Time.timeSinceLevelLoad);
				DataTrack.DataTrackManager.Instance.SendLogToDataTrack (debugInfo, DataTrack.EDataTrackType.DebugFacebook);

	            if (Application.internetReachability == NetworkReachability.NotReachable) 
	            {
					UIGeneralManager.MessageBox(LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), LocalizationManager.Instance.GetText("LOC_IAP_Exception_01"), EMBButton.OK);
				} 
				else 
				{
					UIGeneralManager.MessageBox(LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), LocalizationManager.Instance.GetText("LOC_Facebook_Error"), EMBButton.OK);
				}
			}
			else if (result.Cancelled)
			{
				Status = "Cancelled - Check log for details";
				LastResponse = "Cancelled Response:\n" + result.RawResult;

				if (SocialManager.Instance.facebook != null)
					Singleton<GameSettings>.Instance.IsFacebookConnected = SocialManager.Instance.facebook.IsLogin;

			}
			else if (!String.IsNullOrEmpty(result.RawResult))
			{
				Status = "Success - Check log for details";
				LastResponse = "Success Response:\n" + result.RawResult;

				// Share
				Screenshot();

				// Current logged in
				if (SocialManager.Instance.facebook != null)
					Singleton<GameSettings>.Instance.IsFacebookConnected = SocialManager.Instance.facebook.IsLogin;

				// Facebook Login
				_callbackSuccess_Login();
			}
			else
			{
				LastResponse = "Empty Response\n";
			}
			Debug.Log(result.ToString());
		}

		#endregion

		#region Private Functions
		/// <summary>
		/// Requests the public_profile, email and user_friends read permissions, with the same
		/// callback fallback as the publish login.
		/// </summary>
		private void _CallFBLoginForRead(FacebookDelegate<ILoginResult> loginCallback = null)
		{
			if (loginCallback != null)
				FB.LogInWithReadPermissions (new List<string>() {"public_profile", "email", "user_friends"}, loginCallback);
			else
				FB.LogInWithReadPermissions (new List<string>() {"public_profile", "email", "user_friends"}, _HandleResultLogin);
		}

		/// <summary>
		/// Each branch sends a debug trace to DataTrack before starting the publish_actions login.
		/// </summary>
		private void _CallFBLoginForPublish(FacebookDelegate<ILoginResult> loginCallback = null)
		{
			if (loginCallback != null)
			{
				string debugInfo = string.Format("_CallFBLoginForPublish & loginCallback != null: Time: {0}", Time.timeSinceLevelLoad);
				DataTrack.DataTrackManager.Instance.SendLogToDataTrack (debugInfo, DataTrack.EDataTrackType.DebugFacebook);
						
				FB.LogInWithPublishPermissions (new List<string>() {"publish_actions"}, loginCallback);
			}
				
			else
			{
				string debugInfo = string.Format("_CallFBLoginForPublish & loginCallback == nul: Time: {0}", Time.timeSinceLevelLoad);
				DataTrack.DataTrackManager.Instance.SendLogToDataTrack (debugInfo, DataTrack.EDataTrackType.DebugFacebook);

				FB.LogInWithPublishPermissions (new List<string>() {"publish_actions"}, _HandleResultLogin);
			}
		}

		/// <summary>
		/// Waits for the end of the frame so rendering is complete, then ReadPixels copies the
		/// whole screen into screenshotTex and Apply uploads it. Only when the flag is true does it
		/// post a JPG, named from Time.time, to me/photos.
		/// </summary>
		private IEnumerator _TakeScreenshot(bool isOpenDialogueInCallback)
		{
			yield return new WaitForEndOfFrame();
			screenshotTex.ReadPixels (new Rect (0, 0, width, height), 0, 0);
			screenshotTex.Apply ();

			if (isOpenDialogueInCallback)
			{	
				var screenshot = screenshotTex.EncodeToJPG();
				var picName = "Idioman_" + Time.time + ".jpg";
				WWWForm wwwForm = new WWWForm();
				wwwForm.AddBinaryData("image", screenshot, picName);
				FB.API("me/photos", HttpMethod.POST, _ScreenshotCallback, wwwForm);
				
				string debugInfo = string.Format("_TakeScreenshot: Time: {0}", Time.timeSinceLevelLoad);
				DataTrack.DataTrackManager.Instance.SendLogToDataTrack (debugInfo, DataTrack.EDataTrackType.DebugFacebook);
			}
		}

		/// <summary>
		/// When Error is null, the raw Graph response goes to _OnShareLink, which expects a JSON
		/// object with an id.
		/// </summary>
		private void _ScreenshotCallback(IGraphResult result)
		{
			Debug.Log(result.RawResult);

			if (result.Error == null) 
			{
				this._OnShareLink (result.RawResult);
			}
		}

		/// <summary>
		/// Shares the configured facebookUrl as the link, with the localized default comment.
		/// _HandleResultShare's success action then uploads the screenshot.
		/// </summary>
		private void _OnShareLinkWithoutScreenshot()
		{
			string strUrl = Singleton<GlobalValueConfig>.Instance.GetValue("facebookUrl");

			string debugInfo = string.Format("_OnShareLinkWithoutScreenshot: Time: {0}", Time.timeSinceLevelLoad);
			DataTrack.DataTrackManager.Instance.SendLogToDataTrack (debugInfo, DataTrack.EDataTrackType.DebugFacebook);

			// new Uri throws if the configured value is null or not a valid absolute URI, and then
			// no share is started.
			var uri = new Uri(strUrl); 
			string strComment = LocalizationManager.Instance.GetText("LOC_Facebook_DefaultComment");
			FB.FeedShare(string.Empty, uri, string.Empty, string.Empty, strComment, null, string.Empty, _HandleResultShare);
		}

		// screenshot share to facebook
		private void _OnShareLink(string rawResult)
		{		
			// Responses that are not a JSON object, or that lack an id, are ignored without any
			// message.
			Dictionary<string, object> responseObject = Json.Deserialize(rawResult) as Dictionary<string, object>;
			if (responseObject != null && responseObject.ContainsKey("id"))
			{
				string id = responseObject["id"].ToString();
				
				// The photo page URL built from the returned id is passed as the feed picture,
				// with no link.
				string strUrl = "http://www.facebook.com/photo.php?fbid=" + id;

				string debugInfo = string.Format("_OnShareLink: Time: {0}", Time.timeSinceLevelLoad);
				DataTrack.DataTrackManager.Instance.SendLogToDataTrack (debugInfo, DataTrack.EDataTrackType.DebugFacebook);

				string strComment = LocalizationManager.Instance.GetText("LOC_Facebook_DefaultComment");
				var uri = new Uri(strUrl); 
				FB.FeedShare(string.Empty, null, string.Empty, string.Empty, strComment, uri, string.Empty, _HandleResultShare);
			}
		}

		/// <summary>
		/// Thin wrappers that choose the success action for _CallbackSuccess: none, login tracking,
		/// logout tracking or the share upload.
		/// </summary>
		private void _HandleResult(IResult result) 
		{
			this._CallbackSuccess (result, null);
		}
		
		private void _HandleResultLogin(IResult result) 
		{
			this._CallbackSuccess (result, _callbackSuccess_Login);
		}

		private void _HandleResultLogout(IResult result) 
		{
			this._CallbackSuccess (result, _callbackSuccess_Logout);
		}

		private void _HandleResultShare(IResult result) 
		{
			this._CallbackSuccess (result, _callbackSuccess_Share);
		}
		#endregion

		#region UI
		/// <summary>
		/// Records one login under FacebookAction; _callbackSuccess_Logout does the same for a
		/// logout.
		/// </summary>
		private void _callbackSuccess_Login() 
		{		
			Dictionary<DataTrack.EDataTrackType, object> parameter = new Dictionary<DataTrack.EDataTrackType, object>();
			
			parameter.Add(DataTrack.EDataTrackType.FacebookLogin, 1);
			
			DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.FacebookAction, parameter); 
		}

		private void _callbackSuccess_Logout() 
		{
			Dictionary<DataTrack.EDataTrackType, object> parameter = new Dictionary<DataTrack.EDataTrackType, object>();
			
			parameter.Add(DataTrack.EDataTrackType.FacebookLogout, 1);
			
			DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.FacebookAction, parameter); 
		}

		/// <summary>
		/// Runs after a successful feed share. It uploads the last captured screenshotTex as a JPG
		/// to me/photos, routed through _HandleResult with no further action, then tracks one
		/// share.
		/// </summary>
		private void _callbackSuccess_Share() 
		{
			if (screenshotTex != null) 
			{
				var screenshot = screenshotTex.EncodeToJPG();
				var picName = "Idioman_" + Time.time + ".jpg";
				WWWForm wwwForm = new WWWForm();
				wwwForm.AddBinaryData("image", screenshot, picName);
				FB.API("me/photos", HttpMethod.POST, _HandleResult, wwwForm);
			}

			Dictionary<DataTrack.EDataTrackType, object> parameter = new Dictionary<DataTrack.EDataTrackType, object>();
			
			parameter.Add(DataTrack.EDataTrackType.FacebookShare, 1);
			
			DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.FacebookAction, parameter); 
		}

		#endregion

		/// <summary>
		/// Error is checked before cancellation. The callback runs only with no error, no
		/// cancellation and a non-empty RawResult; an empty RawResult is only logged.
		/// </summary>
		private void _CallbackSuccess(IResult result, OnCallbackSuccess callback) 
		{
			// Add DataTrack
			Dictionary<DataTrack.EDataTrackType, object> parameter = new Dictionary<DataTrack.EDataTrackType, object>();
			if (result.Cancelled) 
			{
				parameter.Add(DataTrack.EDataTrackType.Result, "USER_CANCELED");
			} 
			else if (!String.IsNullOrEmpty(result.Error) || result == null) 
			{
				parameter.Add(DataTrack.EDataTrackType.Result, "FAILURE");
			}
			else 
			{
				parameter.Add(DataTrack.EDataTrackType.Result, "SUCCESS");
			}
			DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.Facebook, parameter);

			if (result == null)
			{
				LastResponse = "Null Response\n";
				Debug.Log(LastResponse);
				return;
			}
			
			// Some platforms return the empty string instead of null.
			if (!String.IsNullOrEmpty(result.Error))
			{
				Status = "Error - Check log for details";
				LastResponse = "Error Response:\n" + result.Error;


				// Includes the callback delegate's ToString, or an empty string when none was
				// given.
				string debugInfo = string.Format("_CallbackSuccess: callback: {0}, Time: {1}", (callback == null) ? string.Empty : callback.ToString(), Time.timeSinceLevelLoad);
				DataTrack.DataTrackManager.Instance.SendLogToDataTrack (debugInfo, DataTrack.EDataTrackType.DebugFacebook);

	            // With no network the generic connection message is shown; otherwise the Facebook
	            // error text is shown.
	            if (Application.internetReachability == NetworkReachability.NotReachable) 
	            {
					UIGeneralManager.MessageBox(LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), LocalizationManager.Instance.GetText("LOC_IAP_Exception_01"), EMBButton.OK);
				} 
				else 
				{
					UIGeneralManager.MessageBox(LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"), LocalizationManager.Instance.GetText("LOC_Facebook_Error"), EMBButton.OK);
				}
			}
			else if (result.Cancelled)
			{
				Status = "Cancelled - Check log for details";
				LastResponse = "Cancelled Response:\n" + result.RawResult;
			}
			else if (!String.IsNullOrEmpty(result.RawResult))
			{
				Status = "Success - Check log for details";
				LastResponse = "Success Response:\n" + result.RawResult;

				if (callback != null)
					callback.Invoke();
			}
			else
			{
				LastResponse = "Empty Response\n";
			}
			Debug.Log(result.ToString());
		}
	}
}
