using System;
using System.IO;
using System.Linq;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Skill;
using Assets.Script.UI;
using Facebook.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// End of a game (win and lose, result popup, slot reward, Red Planets; achievements, leaderboards, share; notifications).
	public class EndgameTests
	{
		static ScenarioManager Scenario { get { return ScenarioManager.Instance; } }

		// The research of a region completes the CCS shield (as turns of research do).
		static void ShieldDone()
		{
			WorldManager.Instance.GetRegionDictionary()[1].RegionBioResearchPoints = WorldManager.Instance.MaxBioCCSResearchPoints;
		}

		// Disasters hit these cities harder than their health (SourceNode.ApplyDisasterDamage, as a disaster's hit does); the next turn destroys them.
		static TestGame Strike(TestGame game, Func<SourceNode, bool> which)
		{
			foreach (SourceNode city in UnityEngine.Object.FindObjectsOfType<SourceNode>().Where(which))
			{
				city.ApplyDisasterDamage(city.CityHealthPoint * 2, EDisasterType.HURRICANE);
			}
			int turn = TimeManager.Instance.PassTurns;
			return game.PlayUntil(() => TimeManager.Instance.PassTurns > turn);
		}

		static TestGame Won(TestGame game)
		{
			return Strike(game, c => true).Run("wait 12");
		}

		// Plays on fast until the CCS shield is complete.
		static TestGame Lost(TestGame game)
		{
			return game.Run("click Panel_InGameHUD OnClickTimeAccelerate").PlayUntil(() => TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END).Run("wait 12");
		}

		static string Text(string key)
		{
			return Assets.Script.Localization.LocalizationManager.Instance.GetText(key);
		}

		// What the result popup's achievements or leaderboard button shows: the view the sign-in platform prints.
		static string Reported(TestGame game, string button)
		{
			game.Run("click Panel_ResultPopup OnClick" + button);
			return game.Log.ToString().Split(Environment.NewLine).Last(l => l.StartsWith("[Social] "));
		}

		[Fact]
		public void WinningShowsTheResultDeletesTheSaveGivesTheSlotAndRedPlanetsAndOpensScenarioSelect()
		{
			using TestGame game = TestGame.Playing();
			Assert.True(File.Exists(Path.Combine(game.Folder, "game.save")));

			// One city standing: the game goes on; the last one falls: every region is destroyed, the player wins.
			Strike(game, c => c.m_sourceId != 602);
			Assert.NotEqual(TimeManager.EGameState.GAME_END, TimeManager.Instance.GetGameState());
			Won(game);
			string show = game.Show();
			Assert.Contains("winTitleText: " + Text("LOC_ResultPage_Title_Win"), show);
			Assert.Contains("winDescriptionText: " + Text("LOC_ResultPage_Content_Win"), show);
			Assert.Contains("Title: " + Text("LOC_ResultPage_KillCount"), show);
			Assert.Contains("Title: " + Text("LOC_ResultPage_TemperatureRaise"), show);
			Assert.Contains("Content: " + Text("LOC_ResultPage_Year") + " 0 / " + Text("LOC_ResultPage_Month") + " 2", show);
			Assert.False(File.Exists(Path.Combine(game.Folder, "game.save")));
			Assert.Equal(new[] { GameDifficulty.EASY }, Scenario.PrevPassedScenario[EScenarioType.SCENARIO1]);

			// Scenario 1 EASY unlocks slot 2 (empower_slot_config); then the title opens scenario select, where the pass earns 3 Red Planets.
			game.Run("click Panel_ResultPopup OnClickClose");
			Assert.Contains("[SlotReward]", game.Show());
			Assert.Contains(2, SkillMapManager.Instance.UnlockedSlots);
			game.Run("click Panel_SlotReward OnClickOk", "wait 8");
			show = game.Show();
			Assert.Contains("[PopUp_Scenario_Select]", show);
			Assert.Contains("RPNumber: 13", show);
			Assert.Contains(GameDifficulty.EASY, Scenario.ScenarioPassRecord[EScenarioType.SCENARIO1]);
			using TestGame again = game.Restart();
			Assert.Equal(13, Scenario.CurrentRedPlanetsNum);
			Assert.Contains(2, SkillMapManager.Instance.UnlockedSlots);
			Assert.False(again.Get<Panel_StartMenu>().LoadButton.interactable);
		}

		[Fact]
		public void LosingWhenTheCcsShieldCompletesShowsTheLossAndReturnsWithoutReward()
		{
			using TestGame game = Lost(TestGame.Playing());

			Assert.Equal(WorldManager.Instance.MaxBioCCSResearchPoints, WorldManager.Instance.BioCCSResearchPoints);
			string show = game.Show();
			Assert.Contains("_ccsProgressText: 100%", show);
			Assert.Contains("loseTitleText: " + Text("LOC_ResultPage_Title_Lose"), show);
			Assert.Contains("loseDescriptionText: " + Text("LOC_ResultPage_Content_Lose"), show);
			Assert.Contains("Title: " + Text("LOC_ResultPage_CityRemain") + Environment.NewLine + "  Content: 11", show);
			Assert.DoesNotContain("winTitleText", show);
			Assert.False(File.Exists(Path.Combine(game.Folder, "game.save")));

			game.Run("click Panel_ResultPopup OnClickClose", "wait 8");
			show = game.Show();
			Assert.DoesNotContain("[SlotReward]", show);
			Assert.Contains("[PopUp_Scenario_Select]", show);
			Assert.Contains("RPNumber: 10", show);
			Assert.DoesNotContain(2, SkillMapManager.Instance.UnlockedSlots);
		}

		// The HUD's shield bar follows the shield the game holds after each city falls (the lost part empties as its reduce animation
		// plays), to the last, whose win shows the same in the result.
		[Fact]
		public void TheShieldBarFollowsTheShieldAsCitiesFallToTheResult()
		{
			using TestGame game = TestGame.Playing().Run("click Panel_InGameHUD OnClickTimeAccelerate").PlayUntil(() => TimeManager.Instance.PassTurns >= 30);
			foreach (int city in new[] { 101, 201, 0 })
			{
				Strike(game, c => city == 0 || c.m_sourceId == city).Run("wait 12");
				Assert.Contains("_ccsProgressText: " + Math.Round(Shield() * 100f, 2) + "%", game.Show());
			}
			Assert.Contains("Content: " + Mathf.FloorToInt(Shield() * 100) + "%", game.Show());
		}

		static float Shield()
		{
			return WorldManager.Instance.BioCCSResearchPoints / WorldManager.Instance.MaxBioCCSResearchPoints;
		}

		// A pass earns scenario_red_planets' Earn_… the first time, Repeat_… after; the slot of that scenario and difficulty comes once.
		[Theory]
		[InlineData(GameDifficulty.NORMAL, 5, 3)]
		[InlineData(GameDifficulty.EASY, 1, 0)]
		public void APassEarnsRedPlanetsAndTheSlotOnlyTheFirstTime(GameDifficulty difficulty, int earned, int slot)
		{
			using TestGame game = Won(TestGame.Playing(difficulty, null, EScenarioType.SCENARIO1, GameDifficulty.EASY));
			game.Run("click Panel_ResultPopup OnClickClose");
			Assert.Equal(slot > 0, game.Show().Contains("[SlotReward]"));
			game.Run(slot > 0 ? "click Panel_SlotReward OnClickOk" : "", "wait 8");
			Assert.Contains("RPNumber: " + (10 + earned), game.Show());
			Assert.Equal(slot > 0 ? new[] { 1, 2, slot } : new[] { 1, 2 }, SkillMapManager.Instance.UnlockedSlots.OrderBy(s => s));
		}

		[Fact]
		public void AWinReportsItsAchievementsAndTheLeaderboardShowsItsScore()
		{
			using TestGame game = new TestGame().Run("click Panel_StartMenu OnClickAchievement", "click Panel_StartMenu OnClickLeaderboard");
			Assert.Contains("[Social] achievements: none reported", game.Log.ToString());
			Assert.Contains("[Social] leaderboards: none reported", game.Log.ToString());

			// A win in 2 turns at +2.05°C: the scenario 1 achievements for a win, a short game and a cool one; not the Africa one (no 3101 and 3102).
			// The win one was earned before: the data track logs only the two that are new.
			UnityEngine.SocialPlatforms.Social.ReportProgress("YOUR_ACHIEVEMENT_ID_01", 100, null);
			Won(TestGame.Playing(GameDifficulty.EASY, game));
			Assert.Equal("[Social] achievements: YOUR_ACHIEVEMENT_ID_01 100%, YOUR_ACHIEVEMENT_ID_03 100%, YOUR_ACHIEVEMENT_ID_04 100%", Reported(game, "Achievement"));
			Assert.Equal(new[] { "S01_TOOSOON", "S01_DEADBEFORE6" }, game.Log.ToString().Split(Environment.NewLine).Where(l => l.Contains(" Achievement {")).Select(l => l.Split("CW_ACHIEVEMENT_")[1].TrimEnd('"', '}')));
			Assert.Equal("[Social] leaderboards: YOUR_LEADERBOARD_ID_01 " + TimeManager.Instance.PassTurns, Reported(game, "Leaderboard"));
		}

		// The triggers of achievement_list: the Africa one wants 3101 and 3102 learnt, the short one fewer than 60 turns; a loss earns none.
		[Theory]
		[InlineData(true, "YOUR_ACHIEVEMENT_ID_01 100%, YOUR_ACHIEVEMENT_ID_02 100%, YOUR_ACHIEVEMENT_ID_04 100%")]
		[InlineData(false, "none reported")]
		public void AchievementTriggersFollowTheResultTurnsAndAbilities(bool win, string earned)
		{
			using TestGame game = TestGame.Playing(GameDifficulty.EASY);
			game.Run("click Panel_InGameHUD OnClickAbility", "click Panel_AbilityMap OnSelectAbility AbilityIcon_3101", "click Panel_AbilityMap OnClickActiveButton",
				"click Panel_AbilityMap OnSelectAbility AbilityIcon_3102", "click Panel_AbilityMap OnClickActiveButton", "click Panel_AbilityMap OnClickClose",
				"click Panel_InGameHUD OnClickTimeAccelerate");
			game.PlayUntil(() => TimeManager.Instance.PassTurns >= 60);
			_ = win ? Won(game) : Lost(game);
			Assert.Equal("[Social] achievements: " + earned, Reported(game, "Achievement"));
		}

		// The tutorial's end asks for a rating (never asked before): five stars, rate: the store page; then its closing hint and the title.
		[Fact]
		public void AfterTheTutorialTheRatingAsksAndRatingOpensTheStore()
		{
			using TestGame game = TutorialTests.Started();
			TutorialTests.PlayUntil(game, () => game.Get<Panel_ResultPopup>() != null);
			game.Run("wait 12", "click Panel_ResultPopup OnClickClose", "click Panel_SlotReward OnClickOk");
			Assert.Contains("[InGame_Rating]", game.Show());
			Panel_RatingPanel rating = game.Get<Panel_RatingPanel>();
			game.Run("click Panel_RatingPanel OnClickStars 5");
			Assert.Equal(5, rating.GetComponentsInChildren<Transform>().Count(t => t.name == "img_red_star"));
			game.Run("wait 1");
			Assert.True(rating.transform.Find("confirmPanel_type2").gameObject.activeSelf);

			game.Run("click Panel_RatingPanel OnClickRating", "wait 1");
			Assert.Contains("[Application.OpenURL] http://play.google.com/store/apps/details?id=" + ApplicationMgr.Instance.PACKAGE_NAME, game.Log.ToString());
			Assert.DoesNotContain("[InGame_Rating]", game.Show());
			Assert.Contains(Text("LOC_Hint_Content_Sequence_069"), game.Show());
			game.Run("click Panel_NewsHint_Tutorial OnClickOk", "wait 8");
			Assert.Contains("[Start_Menu]", game.Show());
			using TestGame again = game.Restart();
			Assert.True(Scenario.lastRatingResult);
		}

		// Whichever way the tutorial ends (Asia destroyed, or the shield complete: the loss), the answer is saved with its time;
		// a tutorial played again (from scenario select) asks no more: rated, or "later" less than 7 days ago.
		[Theory]
		[InlineData(true, 2, "OnClickNetwork", "[Application.OpenURL] mailto://support@studio.example")]
		[InlineData(false, 4, "OnClickLater", null)]
		public void TheRatingAnswerIsSavedAndTheTutorialAsksAgainOnlyWhenDue(bool win, int stars, string answer, string url)
		{
			using TestGame game = TutorialTests.Started();
			if (!win)
			{
				ShieldDone();
			}
			TutorialTests.PlayUntil(game, () => game.Get<Panel_ResultPopup>() != null);
			game.Run("wait 12");
			Assert.Contains(Text(win ? "LOC_ResultPage_Title_Win" : "LOC_ResultPage_Title_Lose"), game.Show());
			game.Run("click Panel_ResultPopup OnClickClose", "click Panel_SlotReward OnClickOk", "click Panel_RatingPanel OnClickStars " + stars, "wait 1");
			Assert.Equal(stars <= 3, game.Get<Panel_RatingPanel>().transform.Find("confirmPanel_type1").gameObject.activeSelf);
			game.Run("click Panel_RatingPanel " + answer, "wait 1");
			Assert.Equal(url != null, game.Log.ToString().Contains(url ?? "[Application.OpenURL]"));
			Assert.Contains(Text(win ? "LOC_Hint_Content_Sequence_069" : "LOC_Hint_Content_Sequence_070"), game.Show());
			game.Run("click Panel_NewsHint_Tutorial OnClickOk", "wait 8");

			using TestGame again = game.Restart();
			Assert.Equal(url != null, Scenario.lastRatingResult);
			Assert.InRange((DateTime.Now - Scenario.lastRatingTime).TotalMinutes, 0, 5);
			again.Run("click Panel_StartMenu OnClickStart", "click Panel_ScenarioSelect OnClickScenario 0", "click Button@_btnOk OnPointerClick", "wait 8",
				"click Panel_StartNews_Tutorial OnClickNewsButtonOk", "click Panel_StartNews_Tutorial OnClickNewsButtonOk", "wait 1");
			TutorialTests.PlayUntil(again, () => again.Get<Panel_ResultPopup>() != null);
			again.Run("wait 12", "click Panel_ResultPopup OnClickClose");
			Assert.DoesNotContain("[InGame_Rating]", again.Show());
			Assert.Contains(Text("LOC_Hint_Content_Sequence_069"), again.Show());
		}

		[Fact]
		public void ShareAsksToLogInToFacebookThenPostsTheGamesLink()
		{
			using TestGame game = Won(TestGame.Playing());
			game.Run("click Panel_ResultPopup OnClickShare");
			Assert.Contains("[SocialShare]", game.Show());

			// The player closes Facebook's login: nothing is posted.
			FB.LogInRefusedForTests = true;
			game.Run("click Panel_share OnClickShare");
			Assert.DoesNotContain("[SocialShare]", game.Show());
			Assert.DoesNotContain("FB.FeedShare", game.Log.ToString());

			FB.LogInRefusedForTests = false;
			game.Run("click Panel_ResultPopup OnClickShare", "click Panel_share OnClickShare");
			string url = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "StreamingAssets/config.ab/Common/CsvConfig/global_value.csv"))
				.Single(l => l.StartsWith("facebookUrl,")).Split(',')[1];
			Assert.Contains("FB.FeedShare link=" + url, game.Log.ToString());
			Assert.True(FB.IsLoggedIn);

			// Logged in, share posts at once.
			game.Run("click Panel_ResultPopup OnClickShare");
			Assert.DoesNotContain("[SocialShare]", game.Show());
			Assert.Equal(2, game.Log.ToString().Split("FB.FeedShare link=" + url).Length - 1);
		}

		[Fact]
		public void PausingSchedulesTheRemindersOnlyWithTheOptInAndResumingCancelsThem()
		{
			const string set = "UnityNotificationManager.SetNotification(", cancel = "UnityNotificationManager.CancelNotification(";
			using TestGame game = new TestGame();
			game.Run("pause", "resume");
			Assert.DoesNotContain(set, game.Log.ToString());

			game.Run("click Panel_StartMenu OnClickAllowNotify", "pause");
			string[] scheduled = game.Log.ToString().Split('\n').Where(l => l.Contains(set)).ToArray();
			Assert.Equal(6, scheduled.Length);
			// Fire times in ms from now: 1 hour, then 1, 2, 3, 6 and 14 days (less the moment it took).
			Assert.Matches(", 3(599|600)000, Carbon Warfare, " + Text("LOC_Notification_Tutorial_Unfinished") + ", ", scheduled[0]);
			Assert.All(scheduled.Skip(1), l => Assert.Matches(", Carbon Warfare, (" + string.Join("|", Enumerable.Range(1, 4).Select(n => Text("LOC_Notification_Retention_" + n))) + "), ", l));
			Assert.Matches(@"\(6, 120959[09]000,", scheduled[5]);

			game.Run("resume");
			Assert.Equal(6, game.Log.ToString().Split(cancel).Length - 1);
		}

		// The opt-in is kept in scenario.save; in a scenario 1 game the reminder is scenario 1's, 12 hours on; the game is saved too.
		[Fact]
		public void TheOptInIsKeptAndAScenarioGameRemindsOfItsScenario()
		{
			using TestGame first = new TestGame();
			first.Run("click Panel_StartMenu OnClickAllowNotify");
			using TestGame game = TestGame.Playing(GameDifficulty.EASY, first.Restart());
			File.Delete(Path.Combine(game.Folder, "game.save"));
			game.Run("pause");
			Assert.Matches(", 43(199|200)000, Carbon Warfare, " + Text("LOC_Notification_Gamplay_Scenario1") + ", ", game.Log.ToString());
			Assert.True(File.Exists(Path.Combine(game.Folder, "game.save")));
		}
	}
}
