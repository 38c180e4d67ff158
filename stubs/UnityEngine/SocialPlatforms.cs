// Stand-in for UnityEngine.SocialPlatforms: Social delegates to Social.Active, by default a local platform whose user is not signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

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

	public interface IScore
	{
	}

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

	// No sign-in service: the user is never authenticated and every report answers false.
	internal sealed class LocalPlatform : ISocialPlatform
	{
		sealed class User : ILocalUser
		{
			public LocalPlatform platform;
			public string userName { get { return "Lerpz"; } }
			public string id { get { return "0"; } }
			public bool authenticated { get { return false; } }
			public bool underage { get { return false; } }
			public void Authenticate(Action<bool> callback) { platform.Authenticate(this, callback); }
		}

		sealed class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
			public DateTime lastReportedDate { get { return DateTime.MinValue; } }
			public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
		}

		sealed class Leaderboard : ILeaderboard
		{
			public string id { get; set; }
			public IScore[] scores { get { return new IScore[0]; } }
			public void LoadScores(Action<bool> callback) { Social.Active.LoadScores(this, callback); }
		}

		readonly User m_user;

		public LocalPlatform()
		{
			m_user = new User { platform = this };
		}

		public ILocalUser localUser { get { return m_user; } }
		public void Authenticate(ILocalUser user, Action<bool> callback) { callback?.Invoke(false); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
		public void LoadAchievements(Action<IAchievement[]> callback) { callback?.Invoke(new IAchievement[0]); }
		public IAchievement CreateAchievement() { return new Achievement(); }
		public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
		public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }
		public void LoadScores(ILeaderboard board, Action<bool> callback) { callback?.Invoke(false); }
		public void ShowAchievementsUI() { Console.Out.WriteLine("[Social] ShowAchievementsUI"); }
		public void ShowLeaderboardUI() { Console.Out.WriteLine("[Social] ShowLeaderboardUI"); }
	}
}

namespace UnityEngine.Assertions
{
	// Only imported by the scripts.
	public static class Assert
	{
	}
}
