// Stands in for Facebook.Unity (Facebook SDK for Unity): no one is signed in unless a test signs in; callbacks are synchronous; FeedShare logs what it would post.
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

		public override string ToString()
		{
			return "AccessToken(UserId=" + UserId + ")";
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
		private static string s_TestUserId;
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

		// Stand-in only: the next logins succeed as this user (null: they are cancelled again).
		public static void SignInForTests(string userId)
		{
			s_TestUserId = userId;
		}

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
			LogIn(callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(callback);
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Debug.Log("FB.FeedShare link=" + link + " picture=" + picture + " description=" + linkDescription);
			if (callback != null)
			{
				callback(Post());
			}
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
		{
			if (callback != null)
			{
				callback(Post());
			}
		}

		// The player closes the login dialog (Cancelled) unless a test signed in.
		private static void LogIn(FacebookDelegate<ILoginResult> callback)
		{
			FBResult result = new FBResult();
			if (s_TestUserId == null)
			{
				result.Cancelled = true;
				result.RawResult = "{\"cancelled\":true}";
			}
			else
			{
				AccessToken.CurrentAccessToken = new AccessToken { UserId = s_TestUserId };
				result.RawResult = "{\"user_id\":\"" + s_TestUserId + "\"}";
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
