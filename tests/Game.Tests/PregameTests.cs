/*
 * Drives the pregame screens through TestGame by naming a panel handler to click, then checks the
 * panels shown, the scenario and skill-map state, and what a restart reads back. AtScenarioSelect
 * and AtPowerSelect bring a new or restarted game to a set screen. Win records a result the
 * scenario selection later credits, and Csv reads the config tables the shop and user manual are
 * built from. A restart gives a new TestGame whose managers are read through the same singletons.
 * That is why each restart check comes after the restart, and why a restarted game is passed back
 * into the helpers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// Before a game (scenario select and unlock, difficulty, power slots and skill map, Red Planet shop, user manual).
	public class PregameTests
	{
		/// <summary>
		/// Taps the message box's OK button through its pointer handler; used after each warning or
		/// confirmation popup below.
		/// </summary>
		const string Ok = "click Button@_btnOk OnPointerClick";
		/// <summary>
		/// Reads Instance on every access, so after a restart it reaches the restarted game's
		/// manager, not the old one.
		/// </summary>
		static ScenarioManager Scenario { get { return ScenarioManager.Instance; } }
		static SkillMapManager Skills { get { return SkillMapManager.Instance; } }

		// A player whose tutorial is done (global_value rp = 10 Red Planets), at the scenario selection: New game with no game saved.
		static TestGame AtScenarioSelect(TestGame game = null)
		{
			// A given game, such as one from Restart, is reused, so the saved state it loaded is
			// kept.
			game = game ?? new TestGame();
			// Set before Start is clicked, so the start menu treats the player as past the
			// tutorial.
			Scenario.IsTutorialFinished = true;
			return game.Run("click Panel_StartMenu OnClickStart");
		}

		static TestGame AtPowerSelect(TestGame game = null)
		{
			// Scenario 1 on EASY opens the power select with no warning popup, unlike NORMAL
			// before EASY is passed.
			return AtScenarioSelect(game).Run("click Panel_ScenarioSelect OnClickScenario 1", "click Panel_DifficultySelect OnClickEasy");
		}

		// Records a won game as the result popup does (ScenarioManager.OnGameEnd); the scenario selection turns it into Red Planets.
		static void Win(EScenarioType scenario, GameDifficulty difficulty)
		{
			// Type and difficulty must be set before OnGameEnd, which records the win for that
			// pair.
			Scenario.CurrentScenarioType = scenario;
			Scenario.Difficulty = difficulty;
			Scenario.OnGameEnd(true);
		}

		static string[][] Csv(string table)
		{
			// Drops the header row and blank lines, then splits each row on plain commas with no
			// quote handling.
			return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "StreamingAssets/config.ab/Common/CsvConfig/" + table + ".csv"))
				.Skip(1).Where(l => l.Length > 0).Select(l => l.Split(',')).ToArray();
		}

		// The scene load the game asked for has begun, with the scenario and difficulty set and saved (scenario.save, read by a restart).
		static void AssertEntering(TestGame game, EScenarioType scenario, GameDifficulty difficulty, ESceneType scene)
		{
			// Gives the requested scene load time to begin before the scene type is read.
			game.Run("wait 3");
			Assert.Equal(scene, Assets.Script.Manager.General.SceneManager.Instance.GetCurrentSceneType);
			Assert.True(Scenario.IsInScenario);
			using TestGame again = game.Restart();
			Assert.Equal((scenario, difficulty), (Scenario.CurrentScenarioType, Scenario.Difficulty));
		}

		[Fact]
		public void ScenarioSelectUnlocksALockedScenarioForRedPlanets()
		{
			using TestGame game = AtScenarioSelect();
			Panel_ScenarioSelect select = game.Get<Panel_ScenarioSelect>();
			// Scenario 2's button starts locked.
			Assert.False(select.scenarioButtonList[2].interactable);

			// A scenario too dear opens its popup with the Unlock button hidden; after Cancel, the next popup still finds that button's label.
			game.Run("click Panel_ScenarioSelect OnClickUnLockBtn SCENARIO4", "click Panel_ScenarioSelect OnClickPopupCancelBtn");
			// Unlocking scenario 2 spends 5 of the 10 Red Planets, which leaves the 5 shown in
			// RPNumber.
			game.Run("click Panel_ScenarioSelect OnClickUnLockBtn SCENARIO2", "click Panel_ScenarioSelect OnClickPopupUnLockBtn", "wait 4");
			Assert.True(select.scenarioButtonList[2].interactable);
			Assert.Equal("5", select.RPNumber.text);

			using TestGame again = AtScenarioSelect(game.Restart());
			Assert.Equal(5, Scenario.CurrentRedPlanetsNum);
			Assert.True(again.Get<Panel_ScenarioSelect>().scenarioButtonList[2].interactable);
			again.Run("click Panel_ScenarioSelect OnClickScenario 2");
			Assert.NotNull(again.Get<Panel_DifficultySelect>());
			Assert.Equal(EScenarioType.SCENARIO2, Scenario.CurrentScenarioType);
		}

		// A tap reaches a handler only through a button the player can tap: shown, enabled, under no panel shown over it.
		[Fact]
		public void ATapReachesOnlyAShownEnabledUncoveredButton()
		{
			using TestGame game = AtScenarioSelect().Run("click Panel_ScenarioSelect OnClickScenario 5", "click Panel_ScenarioSelect OnClickAddRP");
			// Scenario 5's button is shown but disabled, so the click is refused and logged.
			Assert.Contains("  Scenario5: (disabled)", game.Show());
			Assert.Contains("button Scenario5 is disabled", game.Log.ToString());
			Assert.Contains("button BtnDebugAddRP is hidden", game.Log.ToString());
			// Still 10, because the hidden debug button never ran OnClickAddRP.
			Assert.Equal(10, Scenario.CurrentRedPlanetsNum);

			// The tutorial's question box lies over the scenarios.
			game.Run("click Panel_ScenarioSelect OnClickScenario 0", "click Panel_ScenarioSelect OnClickScenario 1");
			Assert.Contains("button Scenario1 is covered by Panel_PopUpMessageBox", game.Log.ToString());
			Assert.Null(game.Get<Panel_DifficultySelect>());
		}

		[Fact]
		public void ScenarioSelectShowsComingSoonSendsShortPlayersToTheShopAndAsksBeforeTheTutorial()
		{
			using TestGame game = AtScenarioSelect();
			Panel_ScenarioSelect select = game.Get<Panel_ScenarioSelect>();
			// Index 7 is a closed scenario: it is not interactable and shows its ComeSoon child.
			Button closed = select.scenarioButtonList[7];
			Assert.False(closed.interactable);
			Assert.True(closed.transform.FindChild("ComeSoon").gameObject.activeSelf);

			game.Run("click Panel_ScenarioSelect OnClickUnLockBtn SCENARIO4");
			// With 10 Red Planets scenario 4 cannot be bought, so its popup hides the consume
			// button and offers the shop.
			Assert.False(select.UnLockPopupConsumeBtn.gameObject.activeSelf);
			game.Run("click Panel_ScenarioSelect OnClickPopupShopBtn");
			Assert.NotNull(game.Get<Panel_RedPlanet_Shop>());
			// The shop records which locked scenario sent the player to it.
			Assert.Equal(Entrance.SCENARIO4, Panel_RedPlanet_Shop.entrance);

			game.Run("click Panel_RedPlanet_Shop OnClickBack", "click Panel_ScenarioSelect OnClickScenario 0");
			Assert.Equal(LocalizationManager.Instance.GetText("LOC_Message_Box_Tutorial"), game.Get<Panel_PopUpMessageBox>().message);
			game.Run(Ok);
			// Confirming the tutorial question enters the tutorial scene on EASY.
			AssertEntering(game, EScenarioType.TUTORIAL, GameDifficulty.EASY, ESceneType.TUTORIAL);
		}

		[Fact]
		public void DifficultySelectWarnsUntilTheEasierOneWasPassed()
		{
			using TestGame game = AtScenarioSelect().Run("click Panel_ScenarioSelect OnClickScenario 1", "click Panel_DifficultySelect OnClickNormal");
			// NORMAL before EASY was passed shows this warning and opens no power select.
			Assert.Equal(LocalizationManager.Instance.GetText("LOC_Difficulty_Warning"), game.Get<Panel_PopUpMessageBox>().message);
			Assert.Null(game.Get<Panel_DisasterPowerSelect>());

			game.Run(Ok, "click Panel_DifficultySelect OnClickEasy");
			Assert.Equal(GameDifficulty.EASY, Scenario.Difficulty);
			Assert.NotNull(game.Get<Panel_DisasterPowerSelect>());
		}

		[Fact]
		public void PassingEasyEarnsRedPlanetsOpensNormalButNotHardAndTheSlotItUnlocks()
		{
			using TestGame game = new TestGame();
			// Recorded before the scenario selection opens, because that screen credits the
			// reward.
			Win(EScenarioType.SCENARIO1, GameDifficulty.EASY);
			AtScenarioSelect(game).Run("click Panel_ScenarioSelect OnClickScenario 1", "click Panel_DifficultySelect OnClickHard");
			// Passing scenario 1 on EASY gives 3 Red Planets on top of the starting 10; HARD still
			// warns.
			Assert.Equal(10 + 3, Scenario.CurrentRedPlanetsNum);
			Assert.NotNull(game.Get<Panel_PopUpMessageBox>());

			game.Run(Ok, "click Panel_DifficultySelect OnClickNormal");
			Assert.Equal(GameDifficulty.NORMAL, Scenario.Difficulty);
			Assert.NotNull(game.Get<Panel_DisasterPowerSelect>());
			// Slot 2 now counts as unlocked along with slot 1.
			Assert.Equal(new[] { 1, 2 }, Skills.UnlockedSlots.OrderBy(s => s));
		}

		[Fact]
		public void PowerSlotsAndSkillMapBuyEquipUnequipAndKeepTheChoice()
		{
			using TestGame game = AtPowerSelect();
			Panel_DisasterPowerSelect slots = game.Get<Panel_DisasterPowerSelect>();
			// Maps a 1-based slot number to the one child of icon, add and lock that is active;
			// Single throws if there is not exactly one.
			Func<int, string> shown = slot => new[] { "icon", "add", "lock" }.Single(n => slots.NodeTrans[slot - 1].FindChild(n).gameObject.activeSelf);
			Assert.Equal(new[] { "add", "lock" }, new[] { shown(1), shown(2) });

			game.Run("click Panel_DisasterPowerSelect OnClickSlot 2", "click Panel_DisasterPowerSelect OnClickConfirmButton", "wait 3");
			// Unlocking slot 2 costs 3 Red Planets, from 10 down to 7.
			Assert.Equal(10 - 3, Scenario.CurrentRedPlanetsNum);
			Assert.Equal("add", shown(2));

			// Skill 12 shows no invest button and a hint while skill 11 before it is not yet
			// bought.
			game.Run("click Panel_DisasterPowerSelect OnClickSlot 1", "click InputListener@Icon12 OnPointerClick");
			Panel_SkillMap map = game.Get<Panel_SkillMap>();
			Assert.False(map.btn_invest.activeSelf);
			Assert.True(map.bottom_hint_unlockPrev.gameObject.activeSelf);
			game.Run("click InputListener@Icon11 OnPointerClick", "click Panel_SkillMap OnInvest", "click Panel_SkillMap OnEquipt");
			// Skill 11 costs 2, from 7 down to 5.
			Assert.Equal(7 - 2, Scenario.CurrentRedPlanetsNum);
			Assert.Equal("icon", shown(1));

			using TestGame again = game.Restart();
			// The equipped skill and the unlocked slots are both read back after a restart.
			Assert.Equal(11, Skills.EquippedSkillDic[1]);
			Assert.Equal(new[] { 1, 2 }, Skills.UnlockedSlots.OrderBy(s => s));
			AtPowerSelect(again).Run("click Panel_DisasterPowerSelect OnClickSlot 1", "click Panel_SkillMap OnDequip");
			using TestGame third = again.Restart();
			// Unequipping clears the slot but keeps skill 11 bought.
			Assert.Empty(Skills.EquippedSkillDic);
			Assert.True(Skills.IsSkillPurchased(11));
			AtPowerSelect(third).Run("click Panel_DisasterPowerSelect OnClickPlayButton");
			AssertEntering(third, EScenarioType.SCENARIO1, GameDifficulty.EASY, ESceneType.SCENARIO1);
		}

		[Fact]
		public void InvestAllCostsSkillTreeAllPriceAndDoomScaleGoesWithTheDoomCore()
		{
			using TestGame game = AtPowerSelect().Run("click Panel_DisasterPowerSelect OnClickSlot 1", "click Panel_SkillMap OnClickInvestAll");
			Panel_SkillMap map = game.Get<Panel_SkillMap>();
			Assert.True(map.popup_shop.activeSelf);
			Assert.Null(game.Get<Panel_PopUpMessageBox>());

			// 45 covers the full price, and 5 are left after paying 40.
			Scenario.CurrentRedPlanetsNum = 45;
			game.Run("click Panel_SkillMap OnHideShopPopup", "click Panel_SkillMap OnClickInvestAll", Ok);
			Assert.Equal(45 - 40, Scenario.CurrentRedPlanetsNum);
			// Every icon of the map shows its bought image.
			Assert.Equal(Skills.SkillMapIconDic.Keys.OrderBy(id => id),
				map.GetComponentsInChildren<SkillMapIcon>().Where(i => i.normalImage.gameObject.activeSelf).Select(i => i.ID).OrderBy(id => id));
			Assert.False(map.Btn_UnLockAll.interactable);

			// Doom Scale (72) needs the Doom Core (71) equipped in another slot, and goes with it.
			game.Run("click InputListener@Icon72 OnPointerClick");
			Assert.False(map.btn_equip.GetComponent<Button>().interactable);
			// Equips 71 in slot 1, buys slot 2 with the 5 left (it costs 3), then equips 72 there.
			game.Run("click InputListener@Icon71 OnPointerClick", "click Panel_SkillMap OnEquipt", "click Panel_DisasterPowerSelect OnClickSlot 2",
				"click Panel_DisasterPowerSelect OnClickConfirmButton", "click Panel_DisasterPowerSelect OnClickSlot 2", "click InputListener@Icon72 OnPointerClick",
				"click Panel_SkillMap OnEquipt");
			Assert.Equal(72, Skills.EquippedSkillDic[2]);
			// Unequipping Doom Core also removes Doom Scale, so both slots end up empty.
			game.Run("click Panel_DisasterPowerSelect OnClickSlot 1", "click Panel_SkillMap OnDequip");
			Assert.Empty(Skills.EquippedSkillDic);
		}

		[Fact]
		public void RedPlanetShopListsTheTableAndAddsOnlyPaidPurchases()
		{
			using TestGame game = new TestGame().Run("click Panel_StartMenu OnClickPopupShopBtn");
			Text[] texts = game.Get<Panel_RedPlanet_Shop>().Grid.GetComponentsInChildren<Text>();
			string[][] rows = Csv("red_planets_shop");
			// Each table row yields two texts in order: its amount, then the store price of the
			// product id in column 0.
			Assert.Equal(rows.SelectMany(r => new[] { r[1] + " Red Planets", IAPMgr.Instance.GetProductMetadata(r[0]).localizedPriceString }), texts.Select(t => t.text));

			// Without an approved purchase the click adds nothing; ApproveNextPurchaseForTests
			// lets the next one be paid.
			game.Run("click Panel_RedPlanet_Shop OnClickProduct " + rows[1][0]);
			Assert.Equal(10, Scenario.CurrentRedPlanetsNum);
			UnityPurchasing.ApproveNextPurchaseForTests();
			game.Run("click Panel_RedPlanet_Shop OnClickProduct " + rows[1][0]);
			Assert.Equal(10 + int.Parse(rows[1][1]), Scenario.CurrentRedPlanetsNum);

			game.Run("click Panel_RedPlanet_Shop OnClickBack");
			Assert.Null(game.Get<Panel_RedPlanet_Shop>());
			Assert.NotNull(game.Get<Panel_StartMenu>());
			using TestGame again = game.Restart();
			// Bought Red Planets are read back after a restart.
			Assert.Equal(10 + int.Parse(rows[1][1]), Scenario.CurrentRedPlanetsNum);
		}

		[Fact]
		public void ShopWhenTheSignInIsRefusedSaysSoAndReturnsToThePanelThatOpenedIt()
		{
			using TestGame game = AtPowerSelect();
			// Sign-in is refused, and 2 Red Planets are fewer than the 3 slot 2 costs.
			PlayGamesPlatform.SignInRefusedForTests = true;
			Scenario.CurrentRedPlanetsNum = 2;
			game.Run("click Panel_DisasterPowerSelect OnClickSlot 2", "click Panel_DisasterPowerSelect OnClickShopButton");
			Assert.Null(game.Get<Panel_RedPlanet_Shop>());
			Assert.NotNull(game.Get<Panel_DisasterPowerSelect>());
			// The shop stays closed, the power select stays open, and the sign-in error text is
			// shown.
			Assert.Equal(LocalizationManager.Instance.GetText("LOC_Facebook_Error"), game.Get<Panel_PopUpMessageBox>().message);
		}

		[Fact]
		public void UserManualShowsTheScenarioPagesThreeItemsAPage()
		{
			using TestGame game = AtScenarioSelect().Run("click Panel_ScenarioSelect OnClickScenario 1", "click Panel_DifficultySelect OnClickUserManual");
			// Rows of scenario 1 (column 0); column 1 is the page title key, and columns 2, 5 and
			// 8 start the page's up to three items.
			string[][] rows = Csv("user_manual").Where(r => r[0] == "1").ToArray();
			Panel_UserManual_Page[] pages = game.Get<Panel_UserManual>().GetComponentsInChildren<Panel_UserManual_Page>();
			Assert.Equal(rows.Select(r => LocalizationManager.Instance.GetText(r[1])), pages.Select(p => p.Page_Title.text));
			// Each page shows as many items as its row has non-empty item columns.
			Assert.Equal(rows.Select(r => new[] { 2, 5, 8 }.Count(i => r[i].Length > 0)), pages.Select(p => p.Item_Tran.Count(t => t.gameObject.activeSelf)));
			Assert.Equal(LocalizationManager.Instance.GetText(rows[0][4]), pages[0].Item_Descrition[0].text);

			game.Run("click Panel_UserManual OnClickClose");
			Assert.Null(game.Get<Panel_UserManual>());
			Assert.NotNull(game.Get<Panel_DifficultySelect>());
		}

		// A drag of a page width (1280) turns to the next page, past the last it stays, a short one snaps back; the game reports the page shown (from 0).
		[Fact]
		public void DraggingTheUserManualTurnsItsPagesAndAShortDragSnapsBack()
		{
			using TestGame game = AtScenarioSelect().Run("click Panel_ScenarioSelect OnClickScenario 1", "click Panel_DifficultySelect OnClickUserManual");
			game.Run("drag Pages -1280 0", "wait 1", "drag Pages -1280 0", "wait 1", "drag Pages -1280 0", "wait 1", "drag Pages 300 0", "wait 1");
			// Takes the one-digit page number of each Help event, in the order logged.
			Assert.Equal(new[] { 0, 1, 2, 2 }, Regex.Matches(game.Log.ToString(), "Help \\{\"PageNumber\":(\\d)\\}").Select(m => int.Parse(m.Groups[1].Value)));
		}
	}
}
