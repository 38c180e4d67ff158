// Stands in for Facebook.Unity (Facebook SDK for Unity): a log-in signs the local player in with the permissions asked (unless a test
// makes the player close the dialog); callbacks are synchronous; FeedShare prints the link and text it would post.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod
	{
		POST
	}

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; internal set; }

		public List<string> Permissions { get; internal set; }

		public override string ToString()
		{
			return "AccessToken(UserId=" + UserId + " Permissions=" + string.Join(",", Permissions) + ")";
		}
	}

	internal class FBResult : ILoginResult, IGraphResult, IShareResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }

		public override string ToString()
		{
			return "Error=" + Error + " Cancelled=" + Cancelled + " RawResult=" + RawResult;
		}
	}

	public sealed class FB : ScriptableObject
	{
		private static int s_PostCount;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static string AppId
		{
			get { return "0"; }
		}

		// Stand-in only: while set, the player closes the log-in dialog (the log-ins are cancelled).
		public static bool LogInRefusedForTests { get; set; }

		/// <summary>
		/// Sets IsInitialized and calls onInitComplete at once, ignoring onHideUnity and
		/// authResponse, where the Facebook SDK initializes asynchronously.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>
		/// Only logs; no share dialog is shown, and the callback gets the same made-up result as
		/// API.
		/// </summary>
		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("FB.FeedShare link=" + link + " picture=" + picture + " text=" + linkDescription);
			if (callback != null)
			{
				callback(Post());
			}
		}

		/// <summary>
		/// Sends nothing in this stub: query, method and formData are ignored and the callback gets
		/// a made-up post id, or an Error while signed out.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
		{
			if (callback != null)
			{
				callback(Post());
			}
		}

		// The local player signs in with the permissions asked, unless a test makes the player close the dialog (Cancelled).
		private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			FBResult result = new FBResult();
			if (LogInRefusedForTests)
			{
				result.Cancelled = true;
				result.RawResult = "{\"cancelled\":true}";
			}
			else
			{
				AccessToken.CurrentAccessToken = new AccessToken { UserId = "1", Permissions = new List<string>(permissions ?? new string[0]) };
				result.RawResult = "{\"user_id\":\"1\",\"granted_permissions\":\"" + string.Join(",", AccessToken.CurrentAccessToken.Permissions) + "\"}";
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		private static FBResult Post()
		{
			FBResult result = new FBResult();
			if (!IsLoggedIn)
			{
				result.Error = "Not signed in to Facebook";
			}
			else
			{
				result.RawResult = "{\"id\":\"" + ++s_PostCount + "\"}";
			}
			return result;
		}
	}
}
