// Stands in for GooglePlayGames (Google Play Games plugin): the engine stand-in's local platform made Social.Active, so it signs the player
// in when the game asks, keeps the achievements and scores the game reports and prints them in its views; callbacks are synchronous.
using GooglePlayGames.BasicApi;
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
	public class PlayGamesPlatform : LocalPlatform
	{
		private static PlayGamesPlatform s_Instance;

		public static bool DebugLogEnabled { get; set; }

		// Stand-in only: while set, the player refuses to sign in (Authenticate answers false and leaves the player signed out).
		public static bool SignInRefusedForTests { get; set; }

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

		protected override bool SignsIn
		{
			get { return !SignInRefusedForTests; }
		}
	}
}
