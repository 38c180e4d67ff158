/*
 * Plays scenario 1 through TestGame and checks the world against the Scenario1 CSV tables. A new
 * game at each difficulty loads that difficulty's parameters and every block and city. The start
 * news picks the region nearest the camera and starts time. Turns move the calendar, emissions and
 * income while the HUD pauses and speeds time. Save-and-quit writes saves that Continue reads
 * back. Ids reads first-column keys from a table; Show renders open panels as text that assertions
 * search.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI.VFX;
using Assets.Script.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Scenario 1 (MainScene): new game, start region, the running world, save and quit, continue.
	public class MainSceneTests
	{
		/// <summary>
		/// Ends with a slash so table names and the D&lt;n&gt; folders append directly.
		/// </summary>
		static readonly string Tables = Path.Combine(AppContext.BaseDirectory, "StreamingAssets/config.ab/Scenario1/");

		static List<string> Ids(string table)
		{
			// Skips the header row and keeps each row's first cell in file order. The comparisons
			// below sort the game's keys as strings, so they hold only while the CSV rows are in
			// that same order.
			return File.ReadAllLines(Tables + table).Skip(1).Select(l => l.Split(',')[0]).ToList();
		}

		[Theory]
		[InlineData(GameDifficulty.EASY)]
		[InlineData(GameDifficulty.NORMAL)]
		[InlineData(GameDifficulty.HARD)]
		public void NewGameEntersTheSceneWithTheTablesOfItsDifficulty(GameDifficulty difficulty)
		{
			using TestGame game = TestGame.NewGame(difficulty);

			string show = game.Show();
			Assert.Contains("[InGame_HUD]", show);
			Assert.Contains("[Start_News]", show);
			Assert.Contains(TimeManager.Instance.GameTime.Year + ". The world", show);
			// Take(2) keeps the header and first data row. The difficulty's int value picks the
			// D<n> folder, and the column is found by header name, so column order in the file
			// does not matter.
			string[][] global = File.ReadAllLines(Tables + "D" + (int)difficulty + "/global_parameter_table.csv").Select(l => l.Split(',')).Take(2).ToArray();
			Assert.Equal(int.Parse(global[1][Array.IndexOf(global[0], "initial_dark_force_value")]), DarkForceManager.Instance.DarkForcePoints);
			// Every block and city of the tables stands in the world, on its region.
			Assert.Equal(Ids("block_list_table.csv"), WorldManager.Instance.GetBlockDictionary().Keys.Select(k => k.ToString()).OrderBy(k => k));
			// Each region contributes only cities whose own region id is its key, so a node listed
			// in more than one region's dictionary is counted once.
			Assert.Equal(Ids("city_list_table.csv"), WorldManager.Instance.GetRegionDictionary().SelectMany(r => r.Value.sourceNodeDictionary.Values
				.Where(c => c.GetBelongRegionId() == r.Key)).Select(c => c.m_sourceId.ToString()).OrderBy(k => k));
		}

		[Fact]
		public void TheStartNewsChoosesTheRegionFacingTheCameraAndStartsTime()
		{
			using TestGame game = TestGame.NewGame();
			// A new game stays paused until the start news is dismissed.
			Assert.Equal(TimeManager.EGameState.GAME_PAUSE, TimeManager.Instance.GetGameState());

			game.Run("click Panel_StartNews OnClickNewsButtonOk", "click Panel_StartNews OnClickNewsButtonOk");

			Vector3 camera = Assets.Script.Cameras.CameraControl.Instance.targetCamera.transform.position;
			// The expected region has the shortest distance from the camera to its link point.
			Region nearest = WorldManager.Instance.GetRegionDictionary().Values.OrderBy(r => (r.linkPointObject.transform.position - camera).magnitude).First();
			Assert.True(WorldManager.Instance.StartRegionChoosed);
			Assert.Equal(nearest.regionId, WorldManager.Instance.StartRegionId);
			Assert.Equal(TimeManager.EGameState.GAME_ON, TimeManager.Instance.GetGameState());
			Assert.DoesNotContain("[Start_News]", game.Show());
			game.Run("wait 2.1");
			// At normal pace, 2.1 seconds after time starts passes exactly one turn.
			Assert.Equal(1, TimeManager.Instance.PassTurns);
		}

		[Fact]
		public void TheWorldRunsEmitsAndPaysWhileTheHudSetsThePace()
		{
			using TestGame game = TestGame.Playing();
			float initial = WorldManager.Instance.WorldTemperature;
			game.Run("click Panel_InGameHUD OnClickAbility", "click Panel_AbilityMap OnSelectAbility AbilityIcon_2101", "click Panel_AbilityMap OnClickActiveButton",
				"click Panel_AbilityMap OnClickClose");
			// Taken after learning the ability, so only income earned during play counts toward
			// the increase below.
			int points = DarkForceManager.Instance.DarkForcePoints;

			// A month a turn; the learnt product ability makes its region's cities emit more, the world warms, the region pays.
			game.PlayUntil(() => TimeManager.Instance.PassTurns >= 8 && UnityEngine.Object.FindObjectsOfType<SourceCO2VFX>().Any(v => v.IsBubbleCloudOn)
				&& game.Get<CurrencyCoin>() != null);
			game.Run("click Panel_InGameHUD OnClickTimePause");
			DateTime begin = TimeManager.Instance.GameBeginTime, now = TimeManager.Instance.GameTime;
			// One turn per month: begin January and now September of the same year gives 9 − 1 = 8
			// turns.
			Assert.Equal(TimeManager.Instance.PassTurns, now.Year * 12 + now.Month - begin.Year * 12 - begin.Month);
			SourceNode city = WorldManager.Instance.GetSourceNode(201);
			Assert.True(city.PollutionPoints > city.sourceTable.InitialPollution);
			Assert.True(WorldManager.Instance.WorldTemperature > initial);
			Assert.Equal(GamePhase.Phase1, WorldManager.Instance.CurrentGamePhase);
			Assert.True(DarkForceManager.Instance.DarkForcePoints > points);
			string show = game.Show();
			// The month label is the invariant three-letter abbreviation in upper case, such as
			// "SEP".
			Assert.Contains("Text_Time_Month: " + TimeManager.Instance.GameTime.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture).ToUpperInvariant(), show);
			Assert.Contains(WorldManager.Instance.WorldTemperature.ToString("0.00") + "°C", show);
			Assert.Contains("Number_DarkForcePoints: " + DarkForceManager.Instance.DarkForcePoints, show);

			// Paused, no turn passes; collecting a coin pays a coin's value, collecting a CO2 cloud fills the disaster gauge.
			int turns = TimeManager.Instance.PassTurns;
			points = DarkForceManager.Instance.DarkForcePoints;
			var gauge = DisasterManager.Instance.disasterPointManager;
			// Available count plus fractional progress, so a collection that rolls progress over
			// into a new available disaster still reads as an increase.
			float filled = gauge.userAvailableDisasterCount + gauge.userDisasterPointProgress;
			// Three seconds paused must pass no turn before the coin and cloud are collected.
			game.Run("wait 3", "click CurrencyCoin OnClick");
			UnityEngine.Object.FindObjectsOfType<SourceCO2VFX>().First(v => v.IsBubbleCloudOn).OnClickVFX();
			Assert.Equal(turns, TimeManager.Instance.PassTurns);
			// The cast truncates OneCoinValue, matching the whole points the manager holds.
			Assert.Equal(points + (int)WorldManager.Instance.OneCoinValue, DarkForceManager.Instance.DarkForcePoints);
			Assert.True(gauge.userAvailableDisasterCount + gauge.userDisasterPointProgress > filled);

			game.Run("click Panel_InGameHUD OnClickTimeAccelerate", "wait 3.1");
			// Accelerated, 3.1 seconds passes three turns, against the one that 2.1 seconds passes
			// at play speed.
			Assert.Equal(turns + 3, TimeManager.Instance.PassTurns);
			game.Run("click Panel_InGameHUD OnClickTimePlay", "wait 2.1");
			Assert.Equal(turns + 4, TimeManager.Instance.PassTurns);
		}

		[Fact]
		public void SaveAndQuitWritesBothSavesAndReturnsToTheTitleWhereNewGameWarns()
		{
			using TestGame game = TestGame.Playing();
			// The "wait 8" lets the return to the title finish before the panels are checked.
			game.Run("wait 3", "click Panel_InGameHUD OnClickSetting", "click Panel_Settings OnClickSaveAndQuiteGame", "wait 8");

			Assert.Contains("[Start_Menu]", game.Show());
			Assert.DoesNotContain("[InGame_HUD]", game.Show());
			// The save text is decrypted and parsed into nested string-keyed dictionaries.
			var saved = (Dictionary<string, object>)Json.Deserialize(Tea.Decrypt(File.ReadAllText(Path.Combine(game.Folder, "game.save")), "YOUR_SAVE_ENCRYPTION_KEY"));
			var time = (Dictionary<string, object>)((Dictionary<string, object>)saved["GameData"])["6"];
			// Convert.ToInt64 makes the check independent of which integer type the JSON reader
			// boxes the number as.
			Assert.Equal(1L, Convert.ToInt64(time["2"]));
			Assert.True(File.Exists(Path.Combine(game.Folder, "scenario.save")));

			game.Run("click Panel_StartMenu OnClickStart");
			// The warning appears only because a game in progress was saved.
			Assert.Contains("Starting a new game will erase the game in progress", game.Show());
		}

		[Fact]
		public void ContinueLoadsTheSavedDateRegionPointsAndAbilities()
		{
			using (TestGame first = TestGame.Playing())
			{
				first.Run("click Panel_InGameHUD OnClickAbility", "click Panel_AbilityMap OnSelectAbility AbilityIcon_2101", "click Panel_AbilityMap OnClickActiveButton",
					"click Panel_AbilityMap OnClickClose", "wait 5", "click Panel_InGameHUD OnClickSetting");
				(DateTime date, int region, int points) = (TimeManager.Instance.GameTime, WorldManager.Instance.StartRegionId, DarkForceManager.Instance.DarkForcePoints);
				// Counted before saving, so the loaded game must restore the same broadcast flags.
				int broadcast = NewsManager.Instance.ScrollNewsList.Count(n => n.isBroadcasted);
				first.Run("click Panel_Settings OnClickSaveAndQuiteGame", "wait 8");
				using TestGame game = first.Restart();
				game.Run("click Panel_StartMenu OnClickLoad");
				// Polls one frame at a time, for at most 600 frames, until the loaded scene's
				// WorldManager exists and has its start region. The null check is needed while the
				// scene is still loading; if the game never gets there, the assertions below fail
				// rather than the loop hanging.
				for (int i = 0; i < 600 && !(WorldManager.Instance != null && WorldManager.Instance.StartRegionChoosed); i++)
				{
					game.Run("frames 1");
				}

				Assert.Equal(date, TimeManager.Instance.GameTime);
				Assert.Equal(region, WorldManager.Instance.StartRegionId);
				Assert.Equal(points, DarkForceManager.Instance.DarkForcePoints);
				// Only ability 2101 was learnt before saving, so it must be the only one loaded.
				Assert.Equal(new[] { 2101 }, AbilityManager.Instance.LearntAbilities);
				Assert.Equal(broadcast, NewsManager.Instance.ScrollNewsList.Count(n => n.isBroadcasted));
				Assert.Equal(TimeManager.EGameState.GAME_ON, TimeManager.Instance.GetGameState());
				Assert.Contains("[InGame_HUD]", game.Show());
			}
		}
	}
}
