// Stand-in for UnityEngine.SocialPlatforms: Social delegates to Social.Active, by default a local platform that signs its user in when asked.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	/// <summary>
	/// Unity's ILocalUser also has friends, LoadFriends and an Authenticate overload whose callback
	/// also receives an error text; this one has only the Action&lt;bool&gt; form.
	/// </summary>
	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		bool underage { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		DateTime lastReportedDate { get; }
		void ReportProgress(Action<bool> callback);
	}

	/// <summary>
	/// Empty here, unlike Unity's IScore, which exposes leaderboardID, value, rank and more. A
	/// score read from this platform's ILeaderboard.scores shows its board and value only through
	/// ToString.
	/// </summary>
	public interface IScore
	{
	}

	/// <summary>
	/// Only an id and the scores; Unity's ILeaderboard also has userScope, range, timeScope,
	/// localUserScore and SetUserFilter.
	/// </summary>
	public interface ILeaderboard
	{
		string id { get; set; }
		IScore[] scores { get; }
		void LoadScores(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
		void LoadScores(ILeaderboard board, Action<bool> callback);
	}

	/// <summary>
	/// Unlike Unity's Social, there is no LoadScores or LoadUsers, so scores load only through
	/// ILeaderboard.LoadScores.
	/// </summary>
	public static class Social
	{
		static ISocialPlatform s_active;

		// Setting null restores the local platform.
		public static ISocialPlatform Active { get { return s_active ?? (s_active = new LocalPlatform()); } set { s_active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static ILeaderboard CreateLeaderboard() { return Active.CreateLeaderboard(); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}

	// The local platform: Authenticate signs the local user in, the achievements and scores reported are kept, and the achievements
	// and leaderboard views print them. A platform deriving from it may refuse the sign-in (SignsIn).
	public class LocalPlatform : ISocialPlatform
	{
		sealed class User : ILocalUser
		{
			public LocalPlatform platform;
			public bool authenticated { get; set; }
			public string userName { get { return authenticated ? "Player One" : string.Empty; } }
			public string id { get { return authenticated ? "1" : string.Empty; } }
			public bool underage { get { return false; } }
			public void Authenticate(Action<bool> callback) { platform.Authenticate(this, callback); }
		}

		sealed class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
			public DateTime lastReportedDate { get; set; }
			public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
		}

		sealed class Score : IScore
		{
			public string leaderboardID;
			public long value;
			public override string ToString() { return leaderboardID + " " + value; }
		}

		sealed class Leaderboard : ILeaderboard
		{
			public string id { get; set; }
			public IScore[] scores { get; set; } = new IScore[0];
			public void LoadScores(Action<bool> callback) { Social.Active.LoadScores(this, callback); }
		}

		readonly User m_user;
		readonly Dictionary<string, Achievement> m_achievements = new Dictionary<string, Achievement>();
		readonly Dictionary<string, Score> m_scores = new Dictionary<string, Score>();

		public LocalPlatform()
		{
			m_user = new User { platform = this };
		}

		protected virtual bool SignsIn { get { return true; } }

		public ILocalUser localUser { get { return m_user; } }

		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			m_user.authenticated = SignsIn;
			callback?.Invoke(m_user.authenticated);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (m_user.authenticated)
			{
				m_achievements[achievementID] = new Achievement { id = achievementID, percentCompleted = progress, lastReportedDate = DateTime.Now };
			}
			callback?.Invoke(m_user.authenticated);
		}

		public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(m_achievements.Values.ToArray()); }
		public IAchievement CreateAchievement() { return new Achievement(); }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (m_user.authenticated)
			{
				m_scores[board] = new Score { leaderboardID = board, value = score };
			}
			callback?.Invoke(m_user.authenticated);
		}

		public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

		public void LoadScores(ILeaderboard board, Action<bool> callback)
		{
			Score score;
			((Leaderboard)board).scores = m_scores.TryGetValue(board.id, out score) ? new IScore[] { score } : new IScore[0];
			callback?.Invoke(m_user.authenticated);
		}

		public void ShowAchievementsUI() { Print("achievements", m_achievements.Values.Select(a => a.id + " " + a.percentCompleted + "%")); }
		public void ShowLeaderboardUI() { Print("leaderboards", m_scores.Values.Select(s => s.ToString())); }

		static void Print(string view, IEnumerable<string> reported)
		{
			string list = string.Join(", ", reported);
			Console.Out.WriteLine("[Social] " + view + ": " + (list.Length > 0 ? list : "none reported"));
		}
	}
}

namespace UnityEngine.Assertions
{
	// Only imported by the scripts.
	public static class Assert
	{
	}
}
