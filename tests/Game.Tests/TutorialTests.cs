/*
 * Drives the tutorial scenario end to end through TestGame's scripted commands ("click Panel
 * Method", "wait seconds") and checks both the shown UI text and the manager singletons. Started
 * takes a fresh profile past the two start news panels, and PlayUntil then plays by the hint
 * panels' cues until a condition holds; most facts build on both. Ticks reads the four checklist
 * marks, and AssertDone restarts the game to show the finished state outlived the session. Manager
 * state is read through static Instances, so each assertion sees whatever the latest Run left
 * there.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// The tutorial (TutorialScene): a new profile's first start, the guided first ability, hints, checklist, end and skip.
	public class TutorialTests
	{
		/// <summary>
		/// Fog and Bubble are fragments of the first and second hint pages' text; Ok presses a
		/// message box's OK button through its pointer handler.
		/// </summary>
		const string Fog = "Fog: the grey cloud", Bubble = "CO2 clouds: tap", Ok = "click Button@_btnOk OnPointerClick";

		// A new player's first start, through the tutorial's start news.
		internal static TestGame Started()
		{
			// The first OK leaves the intro news and the second leaves the news naming Asia (see
			// the first fact); "wait 8" lets the scenario load in between.
			return new TestGame().Run("click Panel_StartMenu OnClickStart", "wait 8", "click Panel_StartNews_Tutorial OnClickNewsButtonOk",
				"click Panel_StartNews_Tutorial OnClickNewsButtonOk", "wait 1");
		}

		// Plays on as the hints ask until the condition holds: opens the ability map or the disaster button where the guide points,
		// releases the guided disaster, else answers the hint; with a disaster ready, strikes Asia's next city.
		internal static void PlayUntil(TestGame game, Func<bool> done)
		{
			// The cap of 600 passes, each advancing at least half a second, bounds the run so a
			// stuck tutorial fails the assert below instead of looping forever.
			for (int i = 0; i < 600 && !done(); i++)
			{
				Panel_NewsHint_Tutorial hint = game.Get<Panel_NewsHint_Tutorial>();
				// The guide is empty when there is no hint panel or its tutorial part is hidden,
				// so the two Contains checks fall through to the other branches.
				string guide = hint != null && hint.TutorialPanel.activeInHierarchy ? hint.TextTutorialContent.text : "";
				var gauge = DisasterManager.Instance.disasterPointManager;
				// The order matters: a guide cue first, then any visible hint, and only with no
				// hint panel a free disaster, so a hint on screen is always answered before
				// playing on.
				if (guide.Contains("ability map") || guide.Contains("disaster button"))
				{
					game.Run(guide.Contains("ability map") ? "click Panel_InGameHUD OnClickAbility" : "click UIDisasterCreator OnClickDisasterButton");
				}
				else if (hint != null)
				{
					// With the guided disaster panel up, the first command selects the block the
					// tutorial reserves and the second releases; otherwise the first argument is
					// empty and the hint is only dismissed with OK.
					game.Run(hint.DisasterPanel_2.activeInHierarchy ? "click UIDisasterCreator OnSelectBlock " + WorldManager.Instance.TutorialDisasterBlockId : "",
						hint.DisasterPanel_2.activeInHierarchy ? "click UIDisasterCreator OnRelease" : "click Panel_NewsHint_Tutorial OnClickOk");
				}
				else if (gauge.userAvailableDisasterCount > 0 && !DisasterManager.Instance.IsDuringCoolDown && !WorldManager.Instance.FobitDisasterButtonForTutorial)
				{
					// Region key 1 is Asia, the start region asserted in the first fact; this
					// strikes the block of its first city not yet destroyed.
					SourceNode city = WorldManager.Instance.GetRegionDictionary()[1].sourceNodeDictionary.Values.First(c => !c.GetIsDestroyed());
					game.Run("click UIDisasterCreator OnClickDisasterButton", "click UIDisasterCreator OnSelectBlock " + city.sourceTable.BelongBlock, "click UIDisasterCreator OnRelease");
				}
				// Every pass advances half a second so cooldowns, animations and sequences move on
				// even when no branch acted.
				game.Run("wait 0.5");
			}
			Assert.True(done());
		}

		static bool[] Ticks(TestGame game)
		{
			Panel_TutorialObject list = game.Get<Panel_TutorialObject>();
			// A tick counts as set only when its image is fully opaque; the array follows tick1 to
			// tick4, e.g. { true, false, false, true } after the first disaster and the rumour
			// ability.
			return new[] { list.tick1, list.tick2, list.tick3, list.tick4 }.Select(t => t.color.a == 1f).ToArray();
		}

		// Back at the title after a restart, Start opens scenario select: the tutorial is done for good.
		static void AssertDone(TestGame game)
		{
			using TestGame again = game.Restart();
			// Read after the restart, so it shows the flag was stored and not just held by the
			// earlier session.
			Assert.True(ScenarioManager.Instance.IsTutorialFinished);
			again.Run("click Panel_StartMenu OnClickStart");
			// Start opening scenario select instead of the tutorial is the visible proof that it
			// will not run again.
			Assert.Contains("[PopUp_Scenario_Select]", again.Show());
		}

		[Fact]
		public void FirstStartRunsTheTutorialWhoseStartNewsChoosesAsia()
		{
			using TestGame game = new TestGame().Run("click Panel_StartMenu OnClickStart", "wait 8");
			// The very first start enters the tutorial on easy without offering a choice.
			Assert.Equal((EScenarioType.TUTORIAL, GameDifficulty.EASY), (ScenarioManager.Instance.CurrentScenarioType, ScenarioManager.Instance.Difficulty));
			Assert.Contains("You are Carbon", game.Show());

			game.Run("click Panel_StartNews_Tutorial OnClickNewsButtonOk");
			Assert.Contains("Your first region is Asia", game.Show());
			game.Run("click Panel_StartNews_Tutorial OnClickNewsButtonOk");

			Assert.Equal(1, WorldManager.Instance.StartRegionId);
			// The tutorial world holds just two cities.
			Assert.Equal(2, WorldManager.Instance.GetTotalCityCount());
			string show = game.Show();
			Assert.DoesNotContain("[Start_News]", show);
			// Carriage returns are stripped so the expected text, written with \n, matches
			// whatever line ending Show uses.
			Assert.Contains("[InGame_TutorialObject] Panel_TutorialObject\n  Text: Unlock the disasters\n", show.Replace("\r", ""));
		}

		[Fact]
		public void TheGuideLeadsThroughTheFirstAbilityAndTheMapHintsAtTheNext()
		{
			using TestGame game = Started();
			Assert.Contains("Open the ability map", game.Show());

			// The OK answers the hint that opens over the ability map.
			game.Run("click Panel_InGameHUD OnClickAbility", "wait 1", "click Panel_NewsHint_Tutorial OnClickOk");
			Assert.Contains("TitleText: Coal Power", game.Show());
			// Each OK is followed by half a second for the next hint to appear; after the last one
			// ability 1101 is learnt and the map closed.
			game.Run("wait 0.5", "click Panel_NewsHint_Tutorial OnClickOk", "wait 0.5", "click Panel_NewsHint_Tutorial OnClickOk", "wait 0.5", "click Panel_NewsHint_Tutorial OnClickOk", "wait 1");
			Assert.Equal(new[] { 1101 }, AbilityManager.Instance.LearntAbilities);
			// Written as the starting 30 points less the 5 spent on the first ability.
			Assert.Equal(30 - 5, DarkForceManager.Instance.DarkForcePoints);
			Assert.DoesNotContain("[InGame_Ability]", game.Show());

			// The tutorial's map points at the next industry ability while it can be bought, until it is.
			game.Run("click Panel_InGameHUD OnClickAbility", "wait 1", "click Panel_AbilityMap_Tutorial OnSelectAbility AbilityIcon_1102");
			Panel_AbilityMap_Tutorial map = game.Get<Panel_AbilityMap_Tutorial>();
			// Both the hint and the buy highlight show while 1102 is selected and not yet learnt;
			// buying it hides both.
			Assert.True(map.TutorialHint.activeSelf && map.highlightBuy.activeSelf);
			game.Run("click Panel_AbilityMap_Tutorial OnClickActiveButton");
			Assert.False(map.TutorialHint.activeSelf || map.highlightBuy.activeSelf);
			Assert.Equal(new[] { 1101, 1102 }, AbilityManager.Instance.LearntAbilities);
		}

		[Fact]
		public void TheHintsStepForwardAndBack()
		{
			using TestGame game = Started();
			// Waits until the second hint page has been reached, the one whose text holds Bubble.
			PlayUntil(game, () => WorldManager.Instance.maxTutorialLayout == 2);
			Assert.Contains(Bubble, game.Show());

			// Back (true) to the first, forward to the last.
			foreach ((string backward, string shown, string hidden) in new[] { ("true", Fog, Bubble), ("false", Bubble, Fog) })
			{
				game.Run("click Panel_TutorialHint OnClickNext " + backward);
				Assert.Contains(shown, game.Show());
				Assert.DoesNotContain(hidden, game.Show());
			}
		}

		[Fact]
		public void TheHudsTutorialButtonReopensTheHints()
		{
			using TestGame game = Started();
			PlayUntil(game, () => WorldManager.Instance.maxTutorialLayout == 2);
			// OnClick closes the hint panel; 1.5 s lets the close finish before checking it is
			// gone.
			game.Run("click Panel_TutorialHint OnClick", "wait 1.5");
			Assert.DoesNotContain("[InGame_TutorialHint]", game.Show());

			game.Run("click Panel_InGameHUD OnClickTutorial");
			Assert.Contains(Bubble, game.Show());
		}

		[Fact]
		public void TheChecklistTicksAsItsGoalsAreMet()
		{
			using TestGame game = Started();
			// The guided disaster's step shows outside the news panel.
			PlayUntil(game, () => game.Get<Panel_NewsHint_Tutorial>()?.DisasterPanel_0.activeInHierarchy == true);
			Assert.Contains("(outside the panels)\n  Text: The sight marks the block the disaster strikes.", game.Show());
			// Waits until the disaster button is available and no scripted sequence is running, so
			// the checklist has settled before reading it.
			PlayUntil(game, () => SequenceManager.Instance.IsDisasterButtonShow && !WorldManager.Instance.IsSequenceStart);
			game.Run("wait 1.5");
			Assert.Equal(new[] { true, false, false, false }, Ticks(game));
			Assert.Contains("Warm the world to phase 3", game.Show());
			// The rumour goal's row is not shown until its step is reached below.
			Assert.DoesNotContain("Learn Asia's rumour ability", game.Show());

			PlayUntil(game, () => SequenceManager.Instance.IsCcsTutorialHappened && !WorldManager.Instance.IsSequenceStart);
			// Buys ability 1301 on the map and closes it, which ticks the fourth goal.
			game.Run("click Panel_InGameHUD OnClickAbility", "wait 1", "click Panel_AbilityMap_Tutorial OnSelectAbility AbilityIcon_1301",
				"click Panel_AbilityMap_Tutorial OnClickActiveButton", "click Panel_AbilityMap_Tutorial OnClickClose", "wait 1.5");
			Assert.Contains("Learn Asia's rumour ability", game.Show());
			Assert.Equal(new[] { true, false, false, true }, Ticks(game));

			PlayUntil(game, () => WorldManager.Instance.CurrentGamePhase == GamePhase.Phase3);
			game.Run("wait 1.5");
			Assert.Equal(new[] { true, true, false, true }, Ticks(game));
		}

		[Fact]
		public void DestroyingAsiaEndsTheTutorialForGood()
		{
			using TestGame game = Started();
			// PlayUntil keeps striking Asia's cities until the result popup appears.
			PlayUntil(game, () => game.Get<Panel_ResultPopup>() != null);
			Assert.True(WorldManager.Instance.GetRegionDictionary()[1].GetRegionDestroyed());
			game.Run("wait 1.5");
			// The third tick is the goal met by Asia's fall.
			Assert.True(Ticks(game)[2]);
			game.Run("wait 12");
			Assert.Contains(LocalizationManager.Instance.GetText("LOC_ResultPage_Content_Win_Tutorial"), game.Show());

			// Result, reward and rating panels are dismissed in turn; the tutorial's last hint
			// follows, and its OK leads back to the title.
			game.Run("click Panel_ResultPopup OnClickClose", "click Panel_SlotReward OnClickOk", "click Panel_RatingPanel OnClickLater", "wait 1");
			Assert.Contains(LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_069"), game.Show());
			game.Run("click Panel_NewsHint_Tutorial OnClickOk", "wait 8");
			Assert.Contains("[Start_Menu]", game.Show());
			AssertDone(game);
		}

		[Fact]
		public void SkipTutorialEndsItTheSameWay()
		{
			using TestGame game = Started();
			// Its button is hidden (a debug one): the test calls the handler.
			game.Run("wait 2", "click Panel_InGameHUD OnClickSetting").Get<Panel_Settings>().SkipTutorial();
			Assert.Equal(LocalizationManager.Instance.GetText("LOC_UI_Tutorial_Skip_Warning"), game.Get<Panel_PopUpMessageBox>().message);

			// Confirming the warning ends the tutorial and returns to the title.
			game.Run(Ok, "wait 8");
			Assert.Contains("[Start_Menu]", game.Show());
			// The skip leaves no game save in the profile folder.
			Assert.False(File.Exists(Path.Combine(game.Folder, "game.save")));
			AssertDone(game);
		}

		[Fact]
		public void OnlyAnUnlockedRegionsFallEndsIt()
		{
			using TestGame game = Started();
			// Destroying region 2 alone produces no result, since only Asia, the unlocked region,
			// decides the tutorial.
			WorldManager.Instance.GetRegionDictionary()[2].SetRegionDestroyed(true);
			WinLoseManager.Instance.CheckGameResult();
			Assert.Null(game.Get<Panel_ResultPopup>());

			WorldManager.Instance.GetRegionDictionary()[1].SetRegionDestroyed(true);
			WinLoseManager.Instance.CheckGameResult();
			Assert.True(WinLoseManager.Instance.IsWin);
		}
	}
}
