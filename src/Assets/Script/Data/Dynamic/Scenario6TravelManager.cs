/*
 * Drives the Scenario 6 travel loop: the block the player stands on, the set of visited blocks, a
 * state machine from idle through choosing and confirming a target to travelling, and the in-game
 * date. Initialize hooks earth and screen clicks, sets every unvisited block's landscape to
 * DESTROY and applies a block id loaded by Deserialize, so Deserialize has to run first for a save
 * to take effect. Clicking a neighbour opens the AskTravel panel, and ConfirmTravelBlock charges
 * fuel, health and jeep before the jeep animation. FinishCurrentTravel then adds travel days,
 * queues prompts, records the block and fires OnTraveledBlockCallBack.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Manager;
using Assets.Script.UI;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Localization;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using Assets.Script.Cameras;

public class TravelManager : MonoBehaviour
{
    #region Instance
    /// <summary>
    /// Assigned in Awake without checking for an existing instance, so the most recently awakened
    /// TravelManager is the one reached through Instance.
    /// </summary>
    public static TravelManager Instance { get; private set; }
    #endregion

    #region Events
    public delegate void OnTraveledBlockDelegate(TraveledCallBackArg arg);
    /// <summary>
    /// Invoked with the new current block id after a successful MoveToBlock and at the end of every
    /// jeep trip in FinishCurrentTravel; null means no listener.
    /// </summary>
    public OnTraveledBlockDelegate OnTraveledBlockCallBack { get; set; }
    #endregion

    #region General
    // It need be saved.
    public Block CurrentBlock { get; private set; }

    /// <summary>
    /// Moves eIdle to eToTravel (travel button), to eToTavelConsidering (neighbour clicked), to
    /// eTraveling (confirmed with enough resources), then back to eIdle when the jeep animation
    /// ends; pressing the travel button in either selection state returns to eIdle.
    /// </summary>
    public ETravelState CurrentTravelState { get; private set; }

    /// <summary>
    /// Block id restored by Deserialize and consumed by Initialize; 0 means no saved block, so
    /// Initialize leaves CurrentBlock unchanged.
    /// </summary>
    private int m_nSaveLoadBlockId = 0;
    // It is a Extra Data.
    public Block NextBlock;
    #endregion

    #region Traveled Blocks
    /// <summary>
    /// Ids of visited blocks. Blocks outside this set keep a DESTROY landscape: Initialize sets it,
    /// and HideTravelPrecast sets it again on unvisited neighbours.
    /// </summary>
    private HashSet<int> traveled_block_list;

    public HashSet<int> TraveledBlocks
    {
        get
        {
            return traveled_block_list;
        }
        private set
        {
            traveled_block_list = value;
        }
    }
    #endregion

    #region Neigbours
    /// <summary>
    /// Neighbour ids of CurrentBlock, captured when entering eToTravel; OnClickEarth accepts only
    /// these ids as destinations, and HideTravelPrecast walks them to undo the precast.
    /// </summary>
    private List<int> neighbour_block_list_cache;

    // OutLine
    private List<Block> outLine_block_list_cache = new List<Block>();
    #endregion

    #region Cache Variables
    /// <summary>
    /// Linked block id stored when a linked-block prompt is queued, read later by
    /// AskMoveToLinkedBlockBeforeTravel or OnDecideToLinkedBlock when the player answers; a newer
    /// prompt overwrites it.
    /// </summary>
    private int m_nCacheLinkedBlockId = 0;
    #endregion

    #region Date and Day
    /// <summary>
    /// It need be saved.
    /// </summary>
    public System.DateTime TravelDate;
    /// <summary>
    /// Days elapsed in the journey; saved and restored, raised from 0 to 1 in Initialize and
    /// advanced by each trip's Travel_Time.
    /// </summary>
    public int DayCount;
    public bool IsFirstTimeTravel { get; set; }
    #endregion

    #region Properties
    public int TraveledBlocksCount
    {
        get 
        {
            return TraveledBlocks.Count;
        }
    }
    #endregion

    #region Functions
    /// <summary>
    /// Creates the visited set and neighbour list up front, so Deserialize, which adds to
    /// TraveledBlocks, and Initialize find them already allocated.
    /// </summary>
    private void Awake()
    {
        IsFirstTimeTravel = true;
        Instance = this;
        TraveledBlocks = new HashSet<int>();
        neighbour_block_list_cache = new List<int>();
    }

    // It can be called in Initialize function of WorldManager
    public void Initialize()
    {
        // Event listener
        EventManager.Instance.OnClickEarth += OnClickEarth;
        EventManager.Instance.OnClickScreen += OnClickScreen;

        // Every block not yet visited gets its landscape set to DESTROY, while visited ones keep
        // theirs. With TraveledBlocks {3, 7}, every other block in the dictionary is destroyed.
        Dictionary<int, Block> blockDict = WorldManager.Instance.GetBlockDictionary();
        foreach (var item in blockDict)
        {
            Block block = item.Value;
            if (TraveledBlocks.Contains(block.blockId))
            {
                continue;
            }

            // Traveled
            block.GetLandscape().ChangeLandscapeByType(ELandscapeChangeType.DESTROY);
        }
        // Hide source billboard.
        UIManager.Instance.ShowPanel(UIPanelType.InGame_SourceBillboard, false);

        // Set atmosphere level.
        WorldManager.Instance.FakeChangeAtmosphereHalo(TemperaturePhase.Phase3);

        // Set first block
        if (0 != this.m_nSaveLoadBlockId)
        {
            // SetCurrentBlock accepts the saved id only while the state is eIdle; on success it
            // makes that landscape NORMAL, centres the camera and adds the id to TraveledBlocks.
            SetCurrentBlock(this.m_nSaveLoadBlockId);
        }

        // Travel date
        if (0 == DayCount)
        {
            // A DayCount of 0 is treated as a new run, so the first day shown is day 1.
            DayCount = 1;
        }
        // The date is rebuilt from the current clock rather than loaded: now, plus StartYearOffset
        // years, plus DayCount days. With an offset of 50 and DayCount 3, the date shown is
        // today's date fifty years on, plus three days.
        TravelDate = System.DateTime.Now;

        GlobalTableStatic globalTable = Singleton<StaticDataManager>.Instance.Get<GlobalTableStatic>(0);
        TravelDate = TravelDate.AddYears(globalTable.StartYearOffset).AddDays(DayCount);
        Panel_Hud_Scenario6 panel6 = UIManager.Instance.GetPanel(UIPanelType.Hud_Scenario6) as Panel_Hud_Scenario6;
        // The HUD panel may not exist yet, so the refresh is skipped in that case.
        if (null != panel6)
        {
            panel6.UpdateTime();
        }
    }

    /// <summary>
    /// Keeps DayCount and TravelDate in step and refreshes the HUD clock; here the Scenario 6 HUD
    /// panel has to be present.
    /// </summary>
    public void AddDays(int dayCount)
    {
        DayCount += dayCount;
        TravelDate = TravelDate.AddDays(dayCount);

        Panel_Hud_Scenario6 panel6 = UIManager.Instance.GetPanel(UIPanelType.Hud_Scenario6) as Panel_Hud_Scenario6;
        panel6.UpdateTime();
    }

    // Use for Scenario7
    public void EnterSelectBornBlockMode()
    {
        // Places the player on the configured TravelBornBlock through SetCurrentBlock. That call
        // is ignored unless the state is eIdle and the block differs from the current one, and
        // unlike MoveToBlock, no callback is fired.
        GlobalTableStatic staticToVerifyRuleLoc = Singleton<StaticDataManager>.Instance.Get<GlobalTableStatic>(0);
        this.SetCurrentBlock(staticToVerifyRuleLoc.TravelBornBlock);
    }

    // Enter travel mode
    public void OnClickTravelButton()
    {
        // When idle on a block that has a linked block and its objective gate is met, a prompt is
        // queued instead of entering travel mode. The answer goes to
        // AskMoveToLinkedBlockBeforeTravel.
        if (ETravelState.eIdle == CurrentTravelState)
        {
            LastSurvivorBlockAttr blockCfg = Singleton<StaticDataManager>.Instance.Get<LastSurvivorBlockAttr>(CurrentBlock.blockId);
            if (blockCfg.LinkedBlockId > 0)
            {
                var curTask = ObjectiveManager.Instance.GetCurrentObjective();
                // The gate passes when there is no current objective or its ObjId is at least
                // DependingObjId. With DependingObjId 5, objective 4 skips the prompt and
                // objective 5 shows it.
                if (null == curTask || curTask.ObjId >= blockCfg.DependingObjId)
                {
                    // Ask whether to go to the linked block first
                    TravelDisplay_AskMove askUnit = new TravelDisplay_AskMove();
                    askUnit.OnChoose = this.AskMoveToLinkedBlockBeforeTravel;
                    askUnit.TitleLoc = blockCfg.LinkedBlockTitleLoc;
                    askUnit.BGPath = blockCfg.LinkedBlockBG;
                    askUnit.Opt1Loc = blockCfg.LinkedBlockConfirmLoc;
                    askUnit.Opt2Loc = blockCfg.LinkedBlockCancelLoc;

                    Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(askUnit);
                    // Stored so the prompt's callback knows which block to move to.
                    m_nCacheLinkedBlockId = blockCfg.LinkedBlockId;
                    return;
                }
            }

            ChangeTravelState();
        }
        else
        {
            // In a selection state this cancels back to eIdle; while eTraveling, ChangeTravelState
            // has no matching branch and nothing happens.
            ChangeTravelState();
        }
    }

    private void ChangeTravelState()
    {
        if (ETravelState.eIdle == CurrentTravelState)
        {
            // Neighbours are taken from the block the player starts from, and later clicks are
            // checked against this list.
            neighbour_block_list_cache = CurrentBlock.GetNeighbourBlockIdList();
            CurrentTravelState = ETravelState.eToTravel;
            ShowTravelPrecast();

            // Set camera position and size.
            CameraControl.Instance.SetCameraLookAt(CurrentBlock.transform.position, CameraControl.Instance.MinSize);
        }
        else if (ETravelState.eToTravel == CurrentTravelState)
        {
            HideTravelPrecast();
            CurrentTravelState = ETravelState.eIdle;
        }
        else if (ETravelState.eToTavelConsidering == CurrentTravelState)
        {
            // From the confirm state the AskTravel panel is closed as well, since it is open only
            // there.
            UIManager.Instance.ShowPanel(UIPanelType.AskTravel, false);
            HideTravelPrecast();
            CurrentTravelState = ETravelState.eIdle;
        }
    }

    /// <summary>
    /// While confirming, a click outside the AskTravel panel dismisses it and returns to eToTravel.
    /// Clicks on the panel's own children are ignored, so its buttons still work.
    /// </summary>
    private void OnClickScreen(object sender, ScreenClickEventArgs args)
    {
        if (ETravelState.eToTavelConsidering != CurrentTravelState)
        {
            return;
        }

        UIPanelBase askTravelPanel = UIManager.Instance.GetPanel(UIPanelType.AskTravel);
        if (null != args.onClickGameObj
            && args.onClickGameObj.transform.IsChildOf(askTravelPanel.transform) )
        {
            return;
        }

        CurrentTravelState = ETravelState.eToTravel;
        UIManager.Instance.ShowPanel(UIPanelType.AskTravel, false);
    }

    private void OnClickEarth(object obj, EarthClickEventArgs arg)
    {
        // If you already in travel mode. You can still click the neigbours to switch the neigbours.
        if (ETravelState.eToTravel == CurrentTravelState)
        {
            // Clicks on empty space or on non-neighbour blocks are ignored while choosing a
            // target.
            if (null == arg || null == arg.block)
            {
                return;
            }

            if (null == neighbour_block_list_cache
                || !neighbour_block_list_cache.Contains(arg.block.blockId))
            {
                return;
            }

            // Show Ars Travel Panel
            NextBlock = arg.block;

            UIManager.Instance.ShowPanel(UIPanelType.AskTravel);
            CurrentTravelState = ETravelState.eToTavelConsidering;
        }
        // If you already in considers travel mode. 
        // You can click the block in set to travel to the block waiting for confirm
        // You can click the block not in set to the mode ETravelState.eToTravel
        else if (ETravelState.eToTavelConsidering == CurrentTravelState)
        {
            // While confirming, clicking empty space or a non-neighbour closes the panel and
            // returns to target selection, keeping NextBlock as it was.
            if (null == arg || null == arg.block)
            {
                UIManager.Instance.ShowPanel(UIPanelType.AskTravel, false);
                CurrentTravelState = ETravelState.eToTravel;

                return;
            }

            if (null == neighbour_block_list_cache
                || !neighbour_block_list_cache.Contains(arg.block.blockId))
            {
                UIManager.Instance.ShowPanel(UIPanelType.AskTravel, false);
                CurrentTravelState = ETravelState.eToTravel;

                return;
            }

            // Clicking another neighbour swaps the target and refreshes the open panel without
            // leaving the confirm state.
            NextBlock = arg.block;
            Panel_AskTravel panel = UIManager.Instance.GetPanel(UIPanelType.AskTravel) as Panel_AskTravel;
            panel.Refresh();
        }
    }

    public void ConfirmTravelBlock()
    {
        // Acts only from the confirm state, so repeated or late confirms are ignored.
        if (ETravelState.eToTavelConsidering != CurrentTravelState)
        {
            return;
        }

        // The precast is torn down before the resource check, and that sets unvisited neighbours,
        // NextBlock included, back to DESTROY; on success NextBlock's landscape is set to NORMAL
        // again below. The state stays eIdle from here unless the trip starts.
        HideTravelPrecast();
        CurrentTravelState = ETravelState.eIdle;
        // Hide up panel
        UIManager.Instance.ShowPanel(UIPanelType.AskTravel, false);

        // Check Resource
        LastSurvivorBlockAttr castBlockCfg = Singleton<StaticDataManager>.Instance.Get<LastSurvivorBlockAttr>(NextBlock.blockId);
        int nFuelRemaining = LogicResManager.Instance.GetCurResourceValue(ELogicResType.eStart);
        int nHealthRemaining = LogicResManager.Instance.GetCurResourceValue(ELogicResType.Health);
        int nJeepRemaining = LogicResManager.Instance.GetCurResourceValue(ELogicResType.Jeep);

        // Each cost is the configured base times the inventory's reduction modifier, rounded down:
        // a fuel cost of 10 with modifier 0.75 gives 7.5, floored to 7. eStart is the resource key
        // used for fuel here.
        int nCostFuel = Mathf.FloorToInt(castBlockCfg.ResCost_Fuel * InventoryManager.Instance.ReduceModifier[ELogicResType.eStart]);
        int nCostHealth = Mathf.FloorToInt(castBlockCfg.ResCost_Health * InventoryManager.Instance.ReduceModifier[ELogicResType.Health]);
        int nCostJeep = Mathf.FloorToInt(castBlockCfg.ResCost_Jeep * InventoryManager.Instance.ReduceModifier[ELogicResType.Jeep]);

        // A trip needs strictly more of each resource than it costs: 7 fuel against a cost of 7
        // fails and shows the warning.
        if (nFuelRemaining <= (nCostFuel) || nHealthRemaining <= nCostHealth || nJeepRemaining <= nCostJeep)
        {
            // Warning message.
            Panel_PopUpMessageBoxBlue panelLowResource = UIManager.Instance.ShowPanel(UIPanelType.PopUp_MessageBoxBlue) as Panel_PopUpMessageBoxBlue;
            panelLowResource.Show(LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"),
                LocalizationManager.Instance.GetText("LOC_Scenario6_Warning_LowResource"),
                LocalizationManager.Instance.GetText("LOC_Scenario6_Warning_LowResource_CheckInve"),
                LocalizationManager.Instance.GetText("LOC_Scenario6_Warning_LowResource_GiveUp"), 1, 0);
            // Check inventory opens the inventory and clears both buttons' listeners, so the next
            // warning popup starts without handlers from this one.
            panelLowResource.Button_Left.onClick.AddListener(() =>
                {
                    // Button SFX
                    SoundManager.PlaySFX("ui_general_click");

                    // Display inventory
                    Panel_Inventory panelInventory = UIManager.Instance.ShowPanel(UIPanelType.Inventory) as Panel_Inventory;
                    panelInventory.SetLayoutDrop(false);

                    // Button
                    panelLowResource.Button_Left.onClick.RemoveAllListeners();
                    panelLowResource.Button_Right.onClick.RemoveAllListeners();
                    UIManager.Instance.ShowPanel(UIPanelType.PopUp_MessageBoxBlue, false);
                });
            // Give up still deducts the travel costs and flags the Scenario 6 win/lose manager as
            // given up; the player does not move.
            panelLowResource.Button_Right.onClick.AddListener(() =>
                {
                    // Button SFX
                    SoundManager.PlaySFX("ui_general_click");

                    // Reduce resource and set GiveUp
                    Dictionary<ELogicResType, int> dictResChange = new Dictionary<ELogicResType, int>();
                    dictResChange.Add(ELogicResType.eStart, -nCostFuel);
                    dictResChange.Add(ELogicResType.Health, -nCostHealth);
                    dictResChange.Add(ELogicResType.Jeep, -nCostJeep);
                    LogicResManager.Instance.ChangeCurResValue(dictResChange, EResChangeReason.travelCost);
                    (WinLoseManager.Instance as WinLoseManager_Scenario6).IsGiveUp = true;

                    // Btton
                    panelLowResource.Button_Left.onClick.RemoveAllListeners();
                    panelLowResource.Button_Right.onClick.RemoveAllListeners();
                    UIManager.Instance.ShowPanel(UIPanelType.PopUp_MessageBoxBlue, false);
                });
        }
        else
        {
            // Reduce the res.
            Dictionary<ELogicResType, int> dict = new Dictionary<ELogicResType, int>();
            // Costs are applied as negative changes per resource, tagged travelCost, as in the
            // give-up branch.
            dict.Add(ELogicResType.eStart, -nCostFuel);
            dict.Add(ELogicResType.Health, -nCostHealth);
            dict.Add(ELogicResType.Jeep, -nCostJeep);
            LogicResManager.Instance.ChangeCurResValue(dict, EResChangeReason.travelCost);

            // Blocks further travel input until FinishCurrentTravel resets the state.
            CurrentTravelState = ETravelState.eTraveling;

            // Set selected block.
            CurrentBlock = NextBlock;
            // CurrentBlock already points at the destination while the jeep animation plays; it is
            // added to TraveledBlocks only when the trip finishes.
            CurrentBlock.GetLandscape().ChangeLandscapeByType(ELandscapeChangeType.NORMAL);
            CurrentBlock.OnHighlight(true);
            CurrentBlock.SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level1, WorldManager.Instance.color_landcape_level3);
            CurrentBlock.ResetShaderShinningStartTime();

            // Show panel jeep
            UIManager.Instance.ShowPanel(UIPanelType.Jeep, true);

            // Play Jeep anim
            Panel_Jeep jeep = UIManager.Instance.GetPanel(UIPanelType.Jeep) as Panel_Jeep;
            // FinishCurrentTravel runs as the animation's completion callback.
            jeep.PlayJeepAnim(FinishCurrentTravel);
        }
    }

    /// <summary>
    /// Marks the travel choices. Shown blocks of the current region, or of an arrival objective's
    /// target region, get outlines and icons; visited blocks get a fixed highlight; neighbours get
    /// a shining NORMAL landscape; and a full-screen effect is added to the UI camera.
    /// HideTravelPrecast undoes these steps.
    /// </summary>
    private void ShowTravelPrecast()
    {
        Dictionary<int, Block> block_dict = WorldManager.Instance.GetBlockDictionary();

        this.outLine_block_list_cache.Clear();

        // Has Target location
        int nActiveRegionId = 0;
        var curObj = ObjectiveManager.Instance.GetCurrentObjective();
        // An arrival objective's ObjValue is used as a block id, and that block's region is shown
        // too. Without such an objective, nActiveRegionId stays 0.
        if (null != curObj && curObj is ObjectiveArrivedBlock)
        {
            Block blockTargetLocation = block_dict[curObj.ObjValue];
            nActiveRegionId = blockTargetLocation.belongRegion.regionId;
        }
        Region currentRegion = WorldManager.Instance.GetRegionDictionary()[CurrentBlock.regionId];

        foreach(var item in block_dict)
        {
            // Blocks outside both regions get no outline; for example, when standing in region 2
            // with a target in region 5, only regions 2 and 5 are marked.
            if (item.Value.regionId != currentRegion.regionId && item.Value.regionId != nActiveRegionId)
            {
                continue;
            }

            // Vistable
            BlockListStatic blockCfg = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(item.Value.blockId);
            // Blocks without config, or with TravelShow off, are skipped and left out of the
            // cache.
            if (null == blockCfg || !blockCfg.TravelShow)
            {
                continue;
            }

            item.Value.UpdateBlockOutline(true);
            item.Value.DisplayIconIndicator(true);  // Show all of block's icon indicator (include current block)
            // Cached so HideTravelPrecast can clear exactly these outlines and icons.
            outLine_block_list_cache.Add(item.Value);
        }

        foreach (int id in this.TraveledBlocks)
        {
            Block block = WorldManager.Instance.GetBlockDictionary()[id];
            block.OnHighlight(true);
            // Minimum and maximum colours are both level1, so visited blocks stay at one level
            // instead of ranging up to level3 like the neighbours below.
            block.SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level1, WorldManager.Instance.color_landcape_level1);
        }

        foreach (int id in neighbour_block_list_cache)
        {
            Block block = WorldManager.Instance.GetBlockDictionary()[id];
            block.OnHighlight(false);
            // Unlocked
            block.GetLandscape().ChangeLandscapeByType(ELandscapeChangeType.NORMAL);
            block.OnHighlight(true);
            // Neighbours range from level1 to level3 and have their shine start time reset.
            block.SetShaderAlphaMinAndMax(WorldManager.Instance.color_landcape_level1, WorldManager.Instance.color_landcape_level3);
            block.ResetShaderShinningStartTime();

            // Show the vow icon indicator.
            block.DisplayIconIndicator(true);
        }

        // The effect is attached as a component on UI/UICamera, and HideTravelPrecast finds it
        // there to remove it.
        GameObject goUCamera = GameObject.Find("UI/UICamera");
        DisasterPrecastFullScreen_Low precast = goUCamera.AddComponent<DisasterPrecastFullScreen_Low>();
        precast.MatPath = "Prefabs/Materials/m_Disaster_Precast_Travel";

        // Disable the Explore Button
        Panel_Hud_Scenario6 panel6 = UIManager.Instance.GetPanel(UIPanelType.Hud_Scenario6) as Panel_Hud_Scenario6;
        // Exploring is disabled while choosing a destination and re-enabled by HideTravelPrecast.
        panel6.EnableExploreButton(false);
    }

    /// <summary>
    /// Reverses ShowTravelPrecast from the cached lists. Neighbours that were never visited go back
    /// to DESTROY, so only visited blocks stay revealed.
    /// </summary>
    private void HideTravelPrecast()
    {
        foreach (Block block in this.outLine_block_list_cache)
        {
            block.UpdateBlockOutline(false);
            block.DisplayIconIndicator(false);
        }

        foreach (int id in this.TraveledBlocks)
        {
            Block block = WorldManager.Instance.GetBlockDictionary()[id];
            block.OnHighlight(false);
        }

        foreach (int id in neighbour_block_list_cache)
        {
            Block block = WorldManager.Instance.GetBlockDictionary()[id];

            if (this.TraveledBlocks.Contains(id))
            {
                block.OnHighlight(false);
            }
            else
            {
                block.OnHighlight(false);
                block.GetLandscape().ChangeLandscapeByType(ELandscapeChangeType.DESTROY);
            }

            block.DisplayIconIndicator(false);
        }

        GameObject goUCamera = GameObject.Find("UI/UICamera");
        DisasterPrecastFullScreen_Low precast = goUCamera.GetComponent<DisasterPrecastFullScreen_Low>();
        if (null != precast)
        {
            // Destroy is deferred to the end of the frame in Unity, so DestroyManual still runs on
            // the live component.
            Destroy(precast);
            precast.DestroyManual();
        }

        // Enalbe the Explore Button
        Panel_Hud_Scenario6 panel6 = UIManager.Instance.GetPanel(UIPanelType.Hud_Scenario6) as Panel_Hud_Scenario6;
        panel6.EnableExploreButton(true);
    }

    /// <summary>
    /// Returns false and changes nothing unless the state is eIdle and the id differs from the
    /// current block. The id must be a key of the block dictionary, or the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    private bool SetCurrentBlock(int nTargetBlockId)
    {
        if (ETravelState.eIdle != CurrentTravelState)
        {
            return false;
        }

        if (null != CurrentBlock
            && CurrentBlock.blockId == nTargetBlockId)
        {
            return false;
        }

        Dictionary<int, Block> blocks = WorldManager.Instance.GetBlockDictionary();
        Block block = blocks[nTargetBlockId];
        CurrentBlock = block;
        CurrentBlock.GetLandscape().ChangeLandscapeByType(ELandscapeChangeType.NORMAL);
        // Camera size is the midpoint of MinSize and MaxSize; sizes 4 and 10 give 7.
        CameraControl.Instance.SetCameraLookAt(CurrentBlock.transform.position, (CameraControl.Instance.MaxSize+CameraControl.Instance.MinSize)/2);
              

        // Record the traveled block.
        if (!TraveledBlocks.Contains(CurrentBlock.blockId))
        {
            TraveledBlocks.Add(CurrentBlock.blockId);
        }

        return true;
    }

    /// <summary>
    /// Moves without resource cost or added days; the callback fires only when SetCurrentBlock
    /// accepted the move.
    /// </summary>
    public void MoveToBlock(int nTargetBlockId)
    {
        if (!SetCurrentBlock(nTargetBlockId))
        {
            return;
        }

        // Callback.
        if (null != OnTraveledBlockCallBack)
        {
            TraveledCallBackArg arg = new TraveledCallBackArg(CurrentBlock.blockId);
            OnTraveledBlockCallBack.Invoke(arg);
        }
    }

    /// <summary>
    /// Completes a jeep trip: returns to eIdle, adds the block's Travel_Time days, queues display
    /// units on LastSurvivorDisplayQueue and fires the callback.
    /// </summary>
    private void FinishCurrentTravel()
    {
        CurrentTravelState = ETravelState.eIdle;

        CurrentBlock.OnHighlight(false);

        LastSurvivorBlockAttr blockCfg = Singleton<StaticDataManager>.Instance.Get<LastSurvivorBlockAttr>(CurrentBlock.blockId);
        // Days are added before the story title is built, so with DayCount 3 and Travel_Time 2 the
        // story shows day 5.
        AddDays(blockCfg.Travel_Time);

        // Add display object (Story and explore ask) to the display queue.
        if (blockCfg.LinkedBlockId > 0)
        {
            var curTask = ObjectiveManager.Instance.GetCurrentObjective();
            // Same objective gate as OnClickTravelButton, but the answer goes to
            // OnDecideToLinkedBlock.
            if (null == curTask || curTask.ObjId >= blockCfg.DependingObjId)
            {
                // Follow
                TravelDisplay_AskMove askUnit = new TravelDisplay_AskMove();
                askUnit.OnChoose = this.OnDecideToLinkedBlock;
                askUnit.TitleLoc = blockCfg.LinkedBlockTitleLoc;
                askUnit.BGPath = blockCfg.LinkedBlockBG;
                askUnit.Opt1Loc = blockCfg.LinkedBlockConfirmLoc;
                askUnit.Opt2Loc = blockCfg.LinkedBlockCancelLoc;

                Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(askUnit);
                m_nCacheLinkedBlockId = blockCfg.LinkedBlockId;
            }
        }

        // Story
        if (!TraveledBlocks.Contains(CurrentBlock.blockId))
        {
            // The story shows only on the first arrival, which is why the membership test comes
            // before the Add below.
            if (!string.IsNullOrEmpty(blockCfg.StoryLoc))
            {
                TravelDisplay_Story storyUnit = new TravelDisplay_Story();
                storyUnit.TitleLoc = LocalizationManager.Instance.GetText("LOC_ResultPage_Day") + TravelManager.Instance.DayCount.ToString();
                storyUnit.ContentLoc = LocalizationManager.Instance.GetText(blockCfg.StoryLoc);
                Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(storyUnit);
            }

            TraveledBlocks.Add(CurrentBlock.blockId);
        }

        // Callback.
        if (null != OnTraveledBlockCallBack)
        {
            TraveledCallBackArg arg = new TraveledCallBackArg(CurrentBlock.blockId);
            OnTraveledBlockCallBack.Invoke(arg);
        }
    }

    /// <summary>
    /// Answer to the prompt shown before travelling. Declining enters target selection through
    /// ChangeTravelState; accepting jumps to the cached linked block.
    /// </summary>
    private void AskMoveToLinkedBlockBeforeTravel(bool ret)
    {
        if (!ret)
        {
            ChangeTravelState();
        }
        else
        {
            MoveToBlock(m_nCacheLinkedBlockId);
        }
    }

    /// <summary>
    /// Answer to the prompt shown after a trip. Declining does nothing; accepting jumps to the
    /// cached linked block.
    /// </summary>
    private void OnDecideToLinkedBlock(bool ret)
    {
        if (!ret)
        {
            return;
        }

        MoveToBlock(m_nCacheLinkedBlockId);
    }
    #endregion

    #region Save Load
    // Key
    enum SaveLoadItem
    {
        eCurrentBlock,
        eTraveledBlocks,
        eIsFirstTimeTravel,
        eDayCount,
    }
    /// <summary>
    /// Save keys are the enum's numeric values as strings, from eCurrentBlock as "0" through
    /// eDayCount as "3"; reordering the enum changes the keys that saved data is looked up under.
    /// </summary>
    private string T(SaveLoadItem item)
    {
        return ((int)item).ToString();
    }

    /// <summary>
    /// Block ids are written as strings, and the current block key is omitted when no block is set.
    /// </summary>
    public Dictionary<string, object> Serialize(SerializationContext context)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        // CurrentBlock
        if (null != CurrentBlock)
        {
            data[T(SaveLoadItem.eCurrentBlock)] = CurrentBlock.blockId.ToString();
        }

        // TraveledBlocks
        if (null != this.TraveledBlocks)
        {
            var arrayBlockId = new List<object>();
            foreach (var item in TraveledBlocks)
            {
                arrayBlockId.Add(item.ToString());
            }
            data[T(SaveLoadItem.eTraveledBlocks)] = arrayBlockId;
        }
        // IsFirstTimeTravel
        data[T(SaveLoadItem.eIsFirstTimeTravel)] = IsFirstTimeTravel;
        // DayCount
        data[T(SaveLoadItem.eDayCount)] = DayCount;

        return data;
    }

    /// <summary>
    /// A current-block value that does not parse as an int leaves m_nSaveLoadBlockId at 0, which
    /// Initialize treats as no saved block.
    /// </summary>
    public void Deserialize(SerializationContext context, CWDictionary<string, System.Object> data)
    {
        // CurrentBlock
        int.TryParse(System.Convert.ToString(data[T(SaveLoadItem.eCurrentBlock)]), out m_nSaveLoadBlockId);

        // TraveledBlocks
        var arrayBlockId = data[T(SaveLoadItem.eTraveledBlocks)] as List<object>;
        if (null != arrayBlockId)
        {
            for (int i = 0; i < arrayBlockId.Count; i++)
            {
                int nBlockId = System.Convert.ToInt32(arrayBlockId[i]);
                // Ids are added to the set created in Awake without clearing it, so loading merges
                // with any ids already present.
                TraveledBlocks.Add(nBlockId);
            }
        }
            
        // IsFirstTimeTravel
        IsFirstTimeTravel = System.Convert.ToBoolean(data[T(SaveLoadItem.eIsFirstTimeTravel)]);
        // DayCount
        DayCount = System.Convert.ToInt32(data[T(SaveLoadItem.eDayCount)]);
    }
    #endregion
}
