/*
 * Exercises persistence and start-up through TestGame. The scenario save is written encrypted and
 * read back after Restart, a plain or unreadable save falls back to defaults and is rewritten, and
 * a downloaded config with an untranslated key and language still displays. Panels that stop time
 * keep the game paused until the last one closes. Each test disposes its games through using.
 * Files written before Restart are what the restarted game reads.
 */
using System;
using System.Globalization;
using System.IO;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Skill;
using Assets.Script.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class CoreTests
	{
		[Fact]
		public void SaveIsEncryptedAndARestartReadsItBack()
		{
			// The culture is set for the whole test and restored in finally, so later tests on
			// this thread keep theirs even when an assertion throws.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("ko-KR");	// the save's date is not ASCII text
			try
			{
				using TestGame game = new TestGame();
				game.Run("click Panel_StartMenu OnClickNagetiveNotify");
				// Buying skill 11 spends Red Planets: the default count of 10 (seen in the
				// foreign-save test) drops to the 8 checked after the restart.
				SkillMapManager.Instance.OnPurchaseSkill(11);
				SkillMapManager.Instance.OnEquippedSkill(1, 11);
				SkillMapManager.Instance.RefreshCommonAffection();
				Singleton<SaveLoadManager>.Instance.Save(true);
				// Read after the start-menu click above, then compared with the restarted game's
				// value.
				DateTime asked = ScenarioManager.Instance.lastNotifyWarningTime;
				// "Context" is a key of the plain JSON form, as the first foreign-save case shows,
				// so its absence shows the file is not stored as that text.
				Assert.DoesNotContain("Context", File.ReadAllText(SaveLoadManager.ScenarioFilePath));	// not plain JSON

				using TestGame again = game.Restart();
				// DateTime equality compares the full value, so the round trip through the ko-KR
				// date text must keep it exactly.
				Assert.Equal(asked, ScenarioManager.Instance.lastNotifyWarningTime);
				Assert.Equal("8", again.Get<Panel_StartMenu>().RPNumber.text);
				Assert.Equal(0.2f, SkillMapManager.Instance.GetEquipAffection(EDisasterType.FLOOD, EAffection.DAMAGE));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		// A damaged or plain file is not read: the game starts from the defaults and writes a new save.
		[Theory]
		[InlineData("{\"Context\":{\"Version\":0,\"Date\":\"1/1/2020\"},\"GameData\":{\"0\":{\"2\":\"99\"}}}")]
		[InlineData("q83vEjRWeJCrze8SNFZ4kA==")]
		public void AForeignSaveIsNotReadAsData(string content)
		{
			using TestGame first = new TestGame();
			// Overwrites the save the first game wrote, before the restart reads it.
			File.WriteAllText(SaveLoadManager.ScenarioFilePath, content);
			using TestGame game = first.Restart();
			// 10 is the default Red Planet count, so none of the foreign content was taken as
			// data.
			Assert.Equal("10", game.Get<Panel_StartMenu>().RPNumber.text);
			// A different file content shows the restarted game wrote a new save over it.
			Assert.NotEqual(content, File.ReadAllText(SaveLoadManager.ScenarioFilePath));
		}

		[Fact]
		public void AKeyNoTableHasShowsAsItIsAndALanguageWithoutTextsShowsEnglish()
		{
			using TestGame first = new TestGame();
			// The player's downloaded data (a newer config.ab) brings a loading tip that no text table has.
			string from = Path.Combine(AppContext.BaseDirectory, "StreamingAssets/config.ab"), to = Path.Combine(first.Folder, "config.ab");
			// Copies the bundled config.ab tree into the game's folder; the Substring keeps each
			// path relative to the source, starting with its separator, so it appends straight
			// onto the target.
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(to + file.Substring(from.Length)));
				File.Copy(file, to + file.Substring(from.Length));
			}
			// A header and one row, whose key no text table translates.
			File.WriteAllText(to + "/Common/CsvConfig/loading_tip.csv", "Hint_Type,Hint_Loc\n0,LOC_Loading_Tip_Update\n");
			File.WriteAllText(Path.Combine(first.Folder, "version.txt"), "1.0.0.1");
			using TestGame game = first.Restart().Run("click Panel_StartMenu OnClickOption", "click Panel_Settings OnClickBtnLanguage",
				"click Panel_Settings OnClickLanguages " + (int)LocalizationManager.ELanguage.ITALIAN, "click Button@_btnNow OnPointerClick");
			// The untranslated key is shown as it stands after the "Tip:" label.
			Assert.Contains("Tip: LOC_Loading_Tip_Update", game.Run("wait 1").Show());
			string settings = game.Run("wait 5", "click Panel_StartMenu OnClickOption").Show();
			// Italian stays the chosen language while the option texts, such as "ON", come out in
			// English.
			Assert.Contains("text_language: Italian", settings);
			Assert.Contains("txt_bgm: ON", settings);
		}

		[Fact]
		public void StopGamePanelsPauseTheGameUntilTheLastOfThemCloses()
		{
			using TestGame game = new TestGame();
			ScenarioManager.Instance.IsTutorialFinished = true;
			// Two OnClickNewsButtonOk clicks close the start news, as in the main scene tests,
			// after which time runs.
			game.Run("click Panel_StartMenu OnClickStart", "click Panel_ScenarioSelect OnClickScenario 1", "click Panel_DifficultySelect OnClickEasy",
				"click Panel_DisasterPowerSelect OnClickPlayButton", "wait 8", "click Panel_StartNews OnClickNewsButtonOk", "click Panel_StartNews OnClickNewsButtonOk");
			Assert.Equal(TimeManager.EGameState.GAME_ON, TimeManager.Instance.GetGameState());

			// The ability map (the scene's) and the settings (a general panel) both stop the time; closing one leaves it stopped.
			game.Run("click Panel_InGameHUD OnClickAbility", "click Panel_InGameHUD OnClickSetting", "click Panel_Settings OnClickClose");
			// The turn count is taken while both stops are still in force, so an unchanged count
			// after "wait 5" shows no turn passed.
			int turns = TimeManager.Instance.PassTurns;
			game.Run("wait 5");
			Assert.Equal(TimeManager.EGameState.GAME_PAUSE, TimeManager.Instance.GetGameState());
			Assert.Equal(turns, TimeManager.Instance.PassTurns);
			game.Run("click Panel_AbilityMap OnClickClose");
			Assert.Equal(TimeManager.EGameState.GAME_ON, TimeManager.Instance.GetGameState());
			// At normal pace 2.1 seconds is enough for a turn, as the main scene tests show, so
			// the count must grow.
			game.Run("wait 2.1");
			Assert.True(TimeManager.Instance.PassTurns > turns);
		}
	}
}
