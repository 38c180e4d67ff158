// Stands in for GooglePlayGames (Google Play Games plugin): the player is not signed in unless a test signs in; callbacks are synchronous.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform s_Instance;
		private static bool s_SignInForTests;

		private readonly PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();
		private readonly Dictionary<string, PlayGamesAchievement> m_Achievements = new Dictionary<string, PlayGamesAchievement>();
		private readonly Dictionary<string, long> m_Scores = new Dictionary<string, long>();

		public static bool DebugLogEnabled { get; set; }

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (s_Instance == null)
			{
				s_Instance = new PlayGamesPlatform();
			}
		}

		public static PlayGamesPlatform Activate()
		{
			InitializeInstance(new PlayGamesClientConfiguration());
			Social.Active = s_Instance;
			return s_Instance;
		}

		// Stand-in only: the next Authenticate signs the player in.
		public static void SignInForTests()
		{
			s_SignInForTests = true;
		}

		public ILocalUser localUser
		{
			get { return m_LocalUser; }
		}

		public void Authenticate(ILocalUser user, Action<bool> callback)
		{
			m_LocalUser.Authenticate(callback);
		}

		public IAchievement CreateAchievement()
		{
			return new PlayGamesAchievement();
		}

		public ILeaderboard CreateLeaderboard()
		{
			return new PlayGamesLeaderboard();
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (m_LocalUser.authenticated)
			{
				m_Achievements[achievementID] = new PlayGamesAchievement { id = achievementID, percentCompleted = progress, lastReportedDate = DateTime.Now };
			}
			Answer(callback, m_LocalUser.authenticated);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			if (callback != null)
			{
				callback(m_LocalUser.authenticated ? new List<IAchievement>(m_Achievements.Values).ToArray() : new IAchievement[0]);
			}
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (m_LocalUser.authenticated)
			{
				m_Scores[board] = score;
			}
			Answer(callback, m_LocalUser.authenticated);
		}

		public void LoadScores(ILeaderboard board, Action<bool> callback)
		{
			long score;
			PlayGamesLeaderboard leaderboard = board as PlayGamesLeaderboard;
			if (leaderboard != null && m_LocalUser.authenticated && m_Scores.TryGetValue(board.id, out score))
			{
				leaderboard.scores = new IScore[] { new PlayGamesScore { leaderboardID = board.id, value = score } };
			}
			Answer(callback, m_LocalUser.authenticated);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("PlayGamesPlatform: achievements UI");
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("PlayGamesPlatform: leaderboard UI");
		}

		private static void Answer(Action<bool> callback, bool success)
		{
			if (callback != null)
			{
				callback(success);
			}
		}

		private class PlayGamesLocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }
			public bool underage { get { return false; } }
			public string id { get { return authenticated ? "test-player" : string.Empty; } }
			public string userName { get { return authenticated ? "Test Player" : string.Empty; } }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = authenticated || s_SignInForTests;
				Answer(callback, authenticated);
			}
		}

		private class PlayGamesAchievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
			public DateTime lastReportedDate { get; set; }

			public void ReportProgress(Action<bool> callback)
			{
				s_Instance.ReportProgress(id, percentCompleted, callback);
			}
		}

		private class PlayGamesLeaderboard : ILeaderboard
		{
			public string id { get; set; }
			public IScore[] scores { get; set; } = new IScore[0];

			public void LoadScores(Action<bool> callback)
			{
				s_Instance.LoadScores(this, callback);
			}
		}

		private class PlayGamesScore : IScore
		{
			public string leaderboardID;
			public long value;

			public override string ToString()
			{
				return leaderboardID + ": " + value;
			}
		}
	}
}
