/*
 * Starts fresh hosts and checks the loading page, the start menu, settings, language, the quality
 * prompt and the quit prompt. Tests that check persistence change something, then call Restart on
 * the same folder and read it back. Tests that change EngineLoop.DeltaTime restore it in finally,
 * because the value outlives the test.
 */
using System.IO;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TitleTests
	{
		[Fact]
		public void StartShowsTheLoadingPageWithATipThenTheStartMenu()
		{
			using TestGame game = new TestGame(bootSeconds: 2);

			string loading = game.Show();
			Assert.Contains("[Loading_Page]", loading);
			// Any localized tip from list 0 is accepted, because which tip is shown can vary.
			Assert.Contains(Singleton<LoadingTipConfig>.Instance.GetList(0), tip => loading.Contains("Tip: " + LocalizationManager.Instance.GetText(tip.Loc)));
			// No raw localization key may appear on screen.
			Assert.DoesNotContain("LOC_", loading);

			string menu = game.Run("wait 4").Show();
			Assert.DoesNotContain("[Loading_Page]", menu);
			Assert.Contains("VersionText: Version 1.0.0.0", menu);
			Assert.Contains("RPNumber: 10", menu);
		}

		[Theory]
		[InlineData("OnClickAllowNotify", true)]
		[InlineData("OnClickNagetiveNotify", false)]
		public void ContinueNeedsASaveAndTheNotificationAnswerIsKept(string answer, bool allowed)
		{
			using TestGame game = new TestGame();
			Panel_StartMenu menu = game.Get<Panel_StartMenu>();
			// A fresh folder holds no save, so Continue is disabled, and the notification question
			// is open.
			Assert.False(menu.LoadButton.interactable);
			Assert.True(menu.notifyWarningPanel.activeSelf);
			game.Run("click Panel_StartMenu " + answer);
			Assert.False(menu.notifyWarningPanel.activeSelf);
			// An empty save file is enough to enable Continue after the restart.
			File.WriteAllText(Path.Combine(game.Folder, "game.save"), "");  // a game in progress

			using TestGame again = game.Restart();
			menu = again.Get<Panel_StartMenu>();
			Assert.True(menu.LoadButton.interactable);
			Assert.False(menu.notifyWarningPanel.activeSelf);
			Assert.Equal(allowed, ScenarioManager.Instance.lastNotifyWarningResult);
		}

		[Fact]
		public void SettingsMuteSurvivesARestartQualityTogglesCloseCloses()
		{
			using TestGame game = new TestGame();
			// BGM is switched off once, SFX is switched twice and ends on, and quality is switched
			// to high.
			game.Run("click Panel_StartMenu OnClickOption", "click Panel_Settings OnClickBGM", "click Panel_Settings OnClickSFX",
				"click Panel_Settings OnClickSFX", "click Panel_Settings OnClickQualitySetting");
			Assert.True(GlobalSettings.Instance.IsUseHighQuality);
			Assert.Equal(600, Shader.globalMaximumLOD);
			Assert.Contains("txt_quality: High", game.Show());
			game.Run("click Panel_Settings OnClickClose");
			Assert.DoesNotContain("[InGame_Settings]", game.Show());

			using TestGame again = game.Restart();
			string settings = again.Run("click Panel_StartMenu OnClickOption").Show();
			Assert.Contains("txt_bgm: OFF", settings);
			Assert.Contains("txt_sfx: ON", settings);
			Assert.True(SoundManager.Instance.mutedMusic);
		}

		[Fact]
		public void LanguageChangeAsksThenReloadsTheTitleInFrench()
		{
			using TestGame game = new TestGame();
			// Picking language 2 opens the confirmation before anything changes.
			game.Run("click Panel_StartMenu OnClickOption", "click Panel_Settings OnClickBtnLanguage", "click Panel_Settings OnClickLanguages 2");
			Assert.Contains("_txtTitle: Change language", game.Show());

			// Confirming reloads the title, and after one second the loading text is already in
			// French.
			Assert.Contains("loadingStr: Chargement...", game.Run("click Button@_btnNow OnPointerClick", "wait 1").Show());
			string settings = game.Run("wait 5", "click Panel_StartMenu OnClickOption").Show();
			Assert.Contains("text_language: Français", settings);
			Assert.Contains("txt_bgm: ACTIVÉ", settings);
			using TestGame again = game.Restart();
			Assert.Contains("text_language: Français", again.Run("click Panel_StartMenu OnClickOption").Show());
		}

		[Theory]
		[InlineData("click Panel_Settings OnClickLanguages 0")]
		[InlineData("click Panel_Settings OnClickLanguages 2", "click Button@_btnNotNow OnPointerClick")]
		public void SameLanguageOrNotNowClosesTheSettingsInEnglish(params string[] answer)
		{
			using TestGame game = new TestGame();
			game.Run("click Panel_StartMenu OnClickOption", "click Panel_Settings OnClickBtnLanguage").Run(answer);
			string shown = game.Run("wait 2").Show();
			Assert.DoesNotContain("[InGame_Settings]", shown);
			Assert.DoesNotContain("[PopUp_MessageBox]", shown);
			Assert.DoesNotContain("[Loading_Page]", shown);
			// Neither path changes the language from the default.
			Assert.Equal(LocalizationManager.ELanguage.DEFAULT, LocalizationManager.Instance.LocalizationLanguage);
		}

		[Fact]
		public void SlowFramesAskToLowerTheQuality()
		{
			using TestGame game = new TestGame();
			// Quality is set to high first, because the prompt offers to lower it.
			game.Run("click Panel_StartMenu OnClickOption", "click Panel_Settings OnClickQualitySetting", "click Panel_Settings OnClickClose");
			float frame = EngineLoop.DeltaTime;
			try
			{
				EngineLoop.DeltaTime = 0.1f;
				Assert.DoesNotContain("[AskQuality]", game.Run("wait 4.5").Show());
				// At 0.1 s frames, the prompt appears after between 4.5 and 5.5 seconds of
				// slowness.
				Assert.Contains("[AskQuality]", game.Run("wait 1").Show());
			}
			finally
			{
				EngineLoop.DeltaTime = frame;
			}
			game.Run("click Panel_AskQuality OnClickConfirm");
			Assert.DoesNotContain("[AskQuality]", game.Show());
			Assert.False(GlobalSettings.Instance.IsUseHighQuality);
		}

		[Fact]
		public void QualityIsAskedOnlyAfterUnbrokenSlownessAndNotAgainTheDayItWasDeclined()
		{
			using TestGame game = new TestGame();
			game.Run("click Panel_StartMenu OnClickOption", "click Panel_Settings OnClickQualitySetting", "click Panel_Settings OnClickClose");
			float frame = EngineLoop.DeltaTime;
			try
			{
				EngineLoop.DeltaTime = 0.1f;
				game.Run("wait 4");
				EngineLoop.DeltaTime = frame;
				// One normal frame resets the slow count, so the next 4 seconds do not bring up
				// the prompt.
				game.Run("frames 1");
				EngineLoop.DeltaTime = 0.1f;
				Assert.DoesNotContain("[AskQuality]", game.Run("wait 4").Show());
				// Two more seconds make 6 unbroken slow seconds, so the prompt opens, and Cancel
				// keeps high quality.
				game.Run("wait 2", "click Panel_AskQuality OnClickCancel");
				Assert.True(GlobalSettings.Instance.IsUseHighQuality);
				Assert.DoesNotContain("[AskQuality]", game.Run("wait 10").Show());
				EngineLoop.DeltaTime = frame;
				using TestGame again = game.Restart();
				Assert.True(GlobalSettings.Instance.IsUseHighQuality);
				EngineLoop.DeltaTime = 0.1f;
				// Even after a restart on the same folder, the declined prompt stays away.
				Assert.DoesNotContain("[AskQuality]", again.Run("wait 10").Show());
			}
			finally
			{
				EngineLoop.DeltaTime = frame;
			}
		}

		[Fact]
		public void BackKeyAsksToQuitCancelClosesConfirmEnds()
		{
			using TestGame game = new TestGame();
			Assert.Contains("[AskQuit]", game.Run("key Escape").Show());
			Assert.DoesNotContain("[AskQuit]", game.Run("click Panel_AskQuit OnClickCancel").Show());
			// The first Escape opens the prompt and the second closes it.
			Assert.DoesNotContain("[AskQuit]", game.Run("key Escape", "key Escape").Show());
			Assert.False(game.Host.HasQuit);

			game.Run("key Escape", "click Panel_AskQuit OnClickConfirm");
			// Confirming the quit prompt is the only step here that sets HasQuit.
			Assert.True(game.Host.HasQuit);
		}
	}
}
