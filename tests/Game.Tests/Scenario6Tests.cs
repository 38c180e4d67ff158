/*
 * Drives scenario 6 through the host's commands and checks what the managers hold and what the
 * screen shows after each step. Started brings a fresh game to the first objective, and Closed,
 * Travel and Explore chain further steps onto the same TestGame, because Run returns that game.
 * The helpers Resources, Items and Slot read the managers' state directly. Each test begins with
 * Started and disposes its game, and the save test restarts the host on the first game's folder.
 */
using System.Linq;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using Xunit;

namespace Game.Tests
{
	// Scenario 6, the last survivor's exploration: start, travel, explore, inventory, objectives and the end, save and continue.
	public class Scenario6Tests
	{
		// From the title through scenario select and difficulty into the scene (tutorial done), the start news read: the first objective shows.
		static TestGame Started()
		{
			TestGame game = new TestGame();
			// Marking the tutorial done and unlocking scenario 6 lets the start click lead
			// straight to scenario select.
			ScenarioManager.Instance.IsTutorialFinished = true;
			ScenarioManager.Instance.UnLockScenario(EScenarioType.SCENARIO6);
			// The wait covers the scene load. The start news takes two OK clicks, and the three
			// frames let the first objective's popup appear.
			return game.Run("click Panel_StartMenu OnClickStart", "click Panel_ScenarioSelect OnClickScenario 6", "click Panel_DifficultySelect OnClickDifficuLty EASY", "wait 8",
				"click Panel_StartNews OnClickNewsButtonOk", "click Panel_StartNews OnClickNewsButtonOk", "frames 3");
		}

		// The first objective's popup closed, the camera's look at its block and back.
		static readonly string[] Closed = { "click Panel_Event OnClickClose", "wait 3" };

		// Travel mode, a tap on the block (scenario 1's Earth names block R0BB "MapRR_land_B"), the confirmation, the jeep's ride.
		static TestGame Travel(TestGame game, int block)
		{
			// The block id is split into the Earth object's name. For example, 1002 gives
			// Map01_land_2, 1018 gives Map01_land_18 and 4001 gives Map04_land_1.
			return game.Run("click Panel_Hud_Scenario6 OnClickTravel", $"click Earth@Map{block / 1000:00}_land_{block % 1000} OnPointerClick", "click Panel_AskTravel OnClickConfirm", "wait 2");
		}

		// Explores the block's area of that option (1-3); what was found is taken.
		static TestGame Explore(TestGame game, int option, params string[] choices)
		{
			// The choices run between the area's pick and the result, for areas whose event asks
			// for an answer. With none given, the result is passed straight to the loot, and
			// GrabAll takes everything before the inventory closes.
			return game.Run("click Panel_Hud_Scenario6 OnClickExplore", $"click ExploreSelectOption@Option{option} OnClick", "frames 3").Run(choices)
				.Run("click Panel_EventResult OnClickNext", "click Panel_Inventory GrabAll", "click Panel_Inventory OnClose");
		}

		static int[] Resources()
		{
			// The values come back in the order fuel, health, jeep, and every resource array
			// asserted in these tests uses that order.
			return new[] { ELogicResType.Fuel, ELogicResType.Health, ELogicResType.Jeep }.Select(LogicResManager.Instance.GetCurResourceValue).ToArray();
		}

		static int Items(int id)
		{
			// This counts only the items held in inventory slots, not those still waiting in the
			// loot slots.
			return InventoryManager.Instance.GetItemCount(id, ESlotType.inventory);
		}

		static int Slot(int id)
		{
			// Empty slots give null through ?., so they never match. First throws when no slot
			// holds the id, which fails the test.
			return Enumerable.Range(0, InventoryManager.Instance.InventorySlotCount).First(i => InventoryManager.Instance.GetInventoryBySlotId(i)?.Id == id);
		}

		static string Text(string key)
		{
			return LocalizationManager.Instance.GetText(key);
		}

		[Fact]
		public void TheStartPutsTheJeepOnTheBornBlockAndShowsResourcesDaysAndTheFirstObjective()
		{
			using TestGame game = Started();

			// The jeep starts on block 1001, which is the block every travel in these tests leaves
			// from.
			Assert.Equal(1001, TravelManager.Instance.CurrentBlock.blockId);
			string show = game.Show();
			foreach (string shown in new[] { "[Survivor]", "[Objective]", "txt_fuel_blue: 60", "txt_water_blue: 60", "txt_food_blue: 60", "txt_title1: Day 1",
				"txt_content1: " + Text("LOC_Scenario6_Obj_1_Detail") })
			{
				Assert.Contains(shown, show);
			}
			// Closing the objective's detail popup leaves the objective's short title in the HUD.
			Assert.Contains("Text: " + Text("LOC_Scenario6_Obj_1"), game.Run("click Panel_Event OnClickClose").Show());
		}

		[Fact]
		public void TravelAsksSpendsTheBlocksCostMovesTheJeepAddsDaysAndTellsTheStoryTheFirstTime()
		{
			using TestGame game = Started();
			game.Run(Closed).Run("click Panel_Hud_Scenario6 OnClickTravel", "click Earth@Map01_land_2 OnPointerClick");
			// The travel popup shows the road's fuel cost before anything is paid.
			Assert.Contains("Text_ResCost_Fuel: -10", game.Show());

			game.Run("click Panel_AskTravel OnClickConfirm", "wait 2");
			Assert.Equal(1002, TravelManager.Instance.CurrentBlock.blockId);
			// One road from 1001 to 1002 costs 10 fuel, 5 health and 5 jeep, so 60, 60, 60 becomes
			// 50, 55, 55. Day 1 becomes day 3.
			Assert.Equal(new[] { 50, 55, 55 }, Resources());
			Assert.Equal(3, TravelManager.Instance.DayCount);
			Assert.Contains("txt_title3: Day 3", game.Show());
			Assert.Contains("txt_content3: " + Text("LOC_Scenario6_Story_1002"), game.Show());

			// Back and there again: the story is told once.
			Travel(Travel(game.Run("click Panel_Event OnClickClose"), 1001), 1002);
			Assert.Equal(1002, TravelManager.Instance.CurrentBlock.blockId);
			// Two more roads at the same price give 50 - 20 = 30 and 55 - 10 = 45. The days go 3 +
			// 2 + 2 = 7.
			Assert.Equal(new[] { 30, 45, 45 }, Resources());
			Assert.Equal(7, TravelManager.Instance.DayCount);
			// No event panel opens on the second arrival, because a block's story is told only on
			// the first visit.
			Assert.DoesNotContain("[Event]", game.Show());
		}

		[Fact]
		public void ExploringAnAreaCostsItsPriceAndDaysRollsItsEventsAndTheChoiceEndsInTheResultAndTheLoot()
		{
			using TestGame game = Started();
			string show = game.Run(Closed).Run("click Panel_Hud_Scenario6 OnClickExplore").Show();
			Assert.Contains("Text_OptionName: " + Text("LOC_Scenario6_Area_1"), show);
			Assert.Contains("Text_OptionName: " + Text("LOC_Scenario6_Area_2"), show);
			Assert.Contains("Text_Cost_Health: -10", show);

			// The special event asks; helping the stranger costs health and gives the toolkit.
			show = game.Run("click ExploreSelectOption@Option2 OnClick", "frames 3").Show();
			// Area 2 costs 5 fuel and 10 health and takes two days, going from day 1 to day 3. The
			// jeep is unchanged.
			Assert.Equal(new[] { 55, 50, 60 }, Resources());
			Assert.Equal(3, TravelManager.Instance.DayCount);
			Assert.Contains("txt_title2: " + Text("LOC_Scenario6_Event_201"), show);
			show = game.Run("click Panel_Event OnClickOption1", "frames 3").Show();
			Assert.Contains("Text_Description: " + Text("LOC_Scenario6_Event_201_Result"), show);
			Assert.Contains("Text: -10", show);
			// Helping the stranger takes a further 10 health, so 50 becomes 40.
			Assert.Equal(40, Resources()[1]);

			// What was found waits in the loot slots until taken.
			game.Run("click Panel_EventResult OnClickNext");
			Assert.Contains("hintText: " + Text("LOC_Scenario6_ItemDrop_Hint"), game.Show());
			game.Run("click Panel_Inventory GrabAll");
			// Two of item 2 and one toolkit (item 5) end up in the inventory.
			Assert.Equal((2, 1), (Items(2), Items(5)));
		}

		[Fact]
		public void TheInventoryConsumesAndDropsItemsAndWhatItHoldsChangesResourcesAndCosts()
		{
			using TestGame game = Started();
			// This first exploration of area 2 only gathers the toolkit that the wreck's choice
			// needs.
			Explore(game.Run(Closed), 2, "click Panel_Event OnClickOption1");
			// The toolkit lets the wreck be salvaged: it is spent, the jeep repaired, a fuel tank and spare parts found.
			Explore(Travel(game, 1002).Run("click Panel_Event OnClickClose"), 1, "click Panel_MakeChoice OnClickOption1", "frames 3");
			// The toolkit is spent, and one fuel tank (item 4) and one of item 3 are gained.
			Assert.Equal((0, 1, 1), (Items(5), Items(4), Items(3)));
			Assert.Equal(new[] { 40, 30, 75 }, Resources());
			// Holding the fuel tank sets the fuel cost modifier to one half.
			Assert.Equal(0.5f, InventoryManager.Instance.ReduceModifier[ELogicResType.Fuel]);

			// Slot looks up where each item landed, because slot positions depend on the order of
			// the loot.
			game.Run("click Panel_Hud_Scenario6 OnClickInventory", $"click Panel_Inventory OnClickSlot {Slot(2)} inventory");
			Assert.Contains("txt_title: " + Text("LOC_Scenario6_Item_2"), game.Show());
			game.Run("click Panel_Inventory OnClickConsume", $"click Panel_Inventory OnClickSlot {Slot(3)} inventory", "click Panel_Inventory OnClickDrop");
			Assert.Contains("Text_Desc: " + Text("LOC_Scenario6_DropItem_Confirmation"), game.Show());
			// The left button of the drop confirmation confirms the drop.
			game.Run("click Button@Button_Left OnPointerClick", "click Panel_Inventory OnClose");
			Assert.Equal((1, 0), (Items(2), Items(3)));
			// Consuming item 2 raised health from 30 to 45, a gain of 15.
			Assert.Equal(45, Resources()[1]);
			// The fuel tank halves the road's fuel.
			game.Run("click Panel_Hud_Scenario6 OnClickTravel", "click Earth@Map01_land_18 OnPointerClick");
			// The road to 1018 is priced with the modifier applied. Odd halves lose their
			// fraction, as the theory below shows with 5 becoming 2.
			Assert.Contains("Text_ResCost_Fuel: -7", game.Show());
		}

		[Fact]
		public void ReachingEachObjectivesBlockAdvancesTheChainTheLinkedBlockRideEndsItAndTheResultTellsTheWin()
		{
			using TestGame game = Started();
			Travel(Travel(game.Run(Closed), 1002).Run("click Panel_Event OnClickClose"), 1018);
			// Arriving at 1018 completes objective 1, so the chain moves to objective 2.
			Assert.Equal(2, ObjectiveManager.Instance.GetCurrentObjective().ObjId);
			Assert.Contains("txt_content3: " + Text("LOC_Scenario6_Story_1018"), game.Show());
			Assert.Contains("txt_content3: " + Text("LOC_Scenario6_Obj_2_Detail"), game.Run("click Panel_Event OnClickClose", "frames 2").Show());
			Assert.Contains("Text: " + Text("LOC_Scenario6_Obj_2"), game.Show());

			// The convoy is offered once the second objective is on: riding it reaches the last objective's block.
			Assert.Contains("Text_Description: " + Text("LOC_Scenario6_Linked_1018"), game.Run("click Panel_Event OnClickClose", "click Panel_Hud_Scenario6 OnClickTravel", "frames 2").Show());
			game.Run("click Panel_MakeChoice OnClickOption1", "wait 3");
			// The ride lands on 4001, the last objective's block, and that arrival alone sets the
			// win.
			Assert.Equal(4001, TravelManager.Instance.CurrentBlock.blockId);
			Assert.True(WinLoseManager.Instance.IsWin);
			Assert.Contains("txt_content3: " + Text("LOC_Scenario6_End_2"), game.Show());
			// Two popups are closed, the ending and then the one after it, and the wait lets the
			// result page open.
			string show = game.Run("click Panel_Event OnClickClose", "frames 2", "click Panel_Event OnClickClose", "wait 4").Show();
			Assert.True(game.Get<Panel_ResultPopup>().panel.activeSelf);
			Assert.Contains("DescriptionText: " + Text("LOC_Scenario6_Resultpage_Win"), show);
			Assert.Contains("Title: " + Text("LOC_Scenario6_Resultpage_ExploreRate"), show);
			Assert.Contains("Content: 16%", show);
		}

		[Fact]
		public void WhenTheResourcesCannotPayTheBlueBoxOffersTheInventoryOrGivingUpWhichLoses()
		{
			using TestGame game = Started();
			// The flooded road to 1003 takes all 60 fuel: not enough.
			Travel(game.Run(Closed), 1003);
			// When the road's cost cannot be paid, the blue box offers the inventory on its left
			// and giving up on its right.
			Assert.Contains("Text_Right: " + Text("LOC_Scenario6_Warning_LowResource_GiveUp"), game.Show());
			Assert.Contains("[Inventory]", game.Run("click Button@Button_Left OnPointerClick").Show());
			Assert.Equal(1001, TravelManager.Instance.CurrentBlock.blockId);
			// Opening the inventory from the warning spends nothing and keeps the jeep where it
			// was.
			Assert.Equal(new[] { 60, 60, 60 }, Resources());

			Travel(game.Run("click Panel_Inventory OnClose"), 1003).Run("click Button@Button_Right OnPointerClick", "wait 3");
			// Giving up takes all 60 fuel and still charges the usual 5 health and 5 jeep, and the
			// game is lost.
			Assert.Equal(new[] { 0, 55, 55 }, Resources());
			Assert.False(WinLoseManager.Instance.IsWin);
			Assert.Contains("txt_content3: " + Text("LOC_Scenario6_Lose_3"), game.Show());
			string show = game.Run("click Panel_Event OnClickClose", "wait 4").Show();
			Assert.True(game.Get<Panel_ResultPopup>().panel.activeSelf);
			Assert.Contains("DescriptionText: " + Text("LOC_Scenario6_Resultpage_Losing"), show);
		}

		[Fact]
		public void SaveAndContinueKeepTheTraveledBlocksInventoryObjectiveAndResources()
		{
			using (TestGame first = Started())
			{
				Travel(Explore(first.Run(Closed), 1), 1002).Run("click Panel_Event OnClickClose");
				// Saving quits to the title. Restart then reopens the same folder, and the load
				// click continues from the save.
				first.Run("click Panel_Hud_Scenario6 OnClickSetting", "click Panel_Settings OnClickSaveAndQuiteGame", "wait 8");
				using TestGame game = first.Restart().Run("click Panel_StartMenu OnClickLoad", "wait 8");

				Assert.Equal(1002, TravelManager.Instance.CurrentBlock.blockId);
				// TraveledBlocks is sorted before comparing, so the order in which blocks were
				// stored does not matter.
				Assert.Equal(new[] { 1001, 1002 }, TravelManager.Instance.TraveledBlocks.OrderBy(b => b));
				// The days add up to 4: day 1, plus one day for area 1, plus two for the road.
				Assert.Equal((4, 1), (TravelManager.Instance.DayCount, Items(1)));
				// Area 1 cost 5 fuel and 5 health. The road then took 10, 5 and 5, giving 45, 50,
				// 55.
				Assert.Equal(new[] { 45, 50, 55 }, Resources());
				Assert.Equal(1, ObjectiveManager.Instance.GetCurrentObjective().ObjId);
				string show = game.Show();
				Assert.Contains("txt_fuel_blue: 45", show);
				Assert.Contains("Text: " + Text("LOC_Scenario6_Obj_1"), show);
			}
		}

		[Theory]
		[InlineData(true, 2, 5)]
		public void ExploreAndTravelCostTheirFuelTimesTheModifierOfWhatIsCarried(bool fuelTank, int exploreFuel, int roadFuel)
		{
			using TestGame game = Started();
			if (fuelTank)
			{
				// Adding the fuel tank directly gives the modifier without playing the wreck.
				InventoryManager.Instance.AddInventoryItem(4, 1);
			}
			Explore(game.Run(Closed), 1);
			// With the tank, area 1's 5 fuel becomes 2 and the road's 10 becomes 5.
			Assert.Equal(60 - exploreFuel, Resources()[0]);
			Travel(game, 1002);
			Assert.Equal(60 - exploreFuel - roadFuel, Resources()[0]);
		}

		[Fact]
		public void AnAreaRollsItsBasicGroupTheFirstTimeItsRepeatGroupAfter()
		{
			using TestGame game = Started();
			Explore(game.Run(Closed), 1);
			Assert.Equal(1, Items(1));
			// A second look at area 1 marks it as explored before.
			Assert.Contains("Text: " + Text("LOC_Scenario6_Exploration_ExploreAgain"), game.Run("click Panel_Hud_Scenario6 OnClickExplore").Show());
			// Again: the repeat group finds some fuel at best, no can.
			Explore(game.Run("click Panel_ExploreSelect OnClickClose"), 1);
			// The repeat group never drops item 1, so the count stays at 1.
			Assert.Equal(1, Items(1));
		}
	}
}
