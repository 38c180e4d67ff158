/*
 * Runs the exploration of an area in the current block. StartExplore opens the area picker only
 * while the player stays at a block that has block data. ConfirmExplore charges the costs, records
 * the area as visited, advances the days, and executes a basic event and a special event when
 * their groups yield one. Each event reports to OnEventFinished, and when the last pending one
 * ends, the event-result panel or the loot inventory is shown. The visited areas of each block
 * decide whether repeat or first-time basic events are drawn, and they are saved and restored with
 * EventCount.
 */
using Assets.Script.UI;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using System.Collections.Generic;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using System;

public class ExploreManager : Singleton<ExploreManager>
{
    /// <summary>
    /// Save keys are these members' numeric values as strings, so reordering the enum changes the
    /// saved keys.
    /// </summary>
    enum SaveLoadItem
    {
        eExploredArea = 0,
        eEventCount,
    }

    /// <summary>
    /// Maps a block id to the set of area index ids explored in that block; the set keeps repeat
    /// visits from adding duplicates.
    /// </summary>
    private Dictionary<int, HashSet<int>> m_ExploredHistory = new Dictionary<int, HashSet<int>>();
    /// <summary>
    /// Events of the current exploration that have not yet reported finished; OnEventFinished
    /// removes each one and acts when the list is empty.
    /// </summary>
    private List<RunningEvent> mRunningEventList = new List<RunningEvent>();
    /// <summary>
    /// Counts explorations that drew a special event; it accumulates across explorations and is
    /// saved.
    /// </summary>
    public int EventCount { get; private set; }

    public void StartExplore()
    {
        // Exploration is offered only while the travel state is Stay and a current block exists.
        if (TravelManager.Instance.CurrentTravelState != ETravelState.Stay || null == TravelManager.Instance.CurrentBlock)
            return;

        if(null == StaticDataManager.Instance.Get<LastSurvivorBlockAttr>(TravelManager.Instance.CurrentBlock.blockId))
            return;

        UIManager.Instance.ShowPanel(UIPanelType.ExploreSelect, true);
    }

    public void ConfirmExplore(int nIndexId, int nAreaID)
    {
        var explorattr = StaticDataManager.Instance.Get<BlockExploreArea>(nAreaID);

        if (explorattr == null)
            return;

        var startRes = LogicResManager.Instance.GetCurResourceValue(ELogicResType.eStart);
        var healthRes = LogicResManager.Instance.GetCurResourceValue(ELogicResType.Health);
        var jeepRes = LogicResManager.Instance.GetCurResourceValue(ELogicResType.Jeep);

        // Each cost is the table cost times the inventory reduce modifier, floored; e.g. a fuel
        // cost of 10 with modifier 0.75 gives 7.5, floored to 7.
        var fuelReqCost = UnityEngine.Mathf.FloorToInt(explorattr.ResCost_Fuel * InventoryManager.Instance.ReduceModifier[ELogicResType.eStart]);
        var healthReqCost = UnityEngine.Mathf.FloorToInt(explorattr.ResCost_Health * InventoryManager.Instance.ReduceModifier[ELogicResType.Health]);
        var jeepReqCost = UnityEngine.Mathf.FloorToInt(explorattr.ResCost_Jeep * InventoryManager.Instance.ReduceModifier[ELogicResType.Jeep]);

        // Uses <=, so a resource exactly equal to its cost still counts as too low: with 7 fuel
        // and a cost of 7, the warning shows and nothing is explored.
        if (startRes <= fuelReqCost || healthRes <= healthReqCost || jeepRes <= jeepReqCost)
        {
            var popUp = UIManager.Instance.ShowPanel(UIPanelType.PopUp_MessageBoxBlue, true) as Panel_PopUpMessageBoxBlue;
            popUp.Show(LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning"),
                        LocalizationManager.Instance.GetText("LOC_Scenario6_Warning_LowResource"),
                        LocalizationManager.Instance.GetText("LOC_Scenario6_Warning_LowResource_CheckInve"),
                        LocalizationManager.Instance.GetText("LOC_Scenario6_Warning_LowResource_GiveUp"), 1, 0);

            // The left button opens the inventory in its non-drop layout. Both handlers remove all
            // listeners from both buttons, so the reused popup does not pile up handlers the next
            // time it is shown.
            popUp.Button_Left.onClick.AddListener(() =>
            {
                SoundManager.PlaySFX("ui_general_click");
                (UIManager.Instance.ShowPanel(UIPanelType.Inventory, true) as Panel_Inventory).SetLayoutDrop(false);
                popUp.Button_Left.onClick.RemoveAllListeners();
                popUp.Button_Right.onClick.RemoveAllListeners();
                UIManager.Instance.ShowPanel(UIPanelType.PopUp_MessageBoxBlue, false);
            });

            // The right button gives up: it still deducts the full costs and flags the scenario-6
            // win/lose manager as given up.
            popUp.Button_Right.onClick.AddListener(() =>
            {
                SoundManager.PlaySFX("ui_general_click");
                LogicResManager.Instance.ChangeCurResValue(new Dictionary<ELogicResType, int>
                {
                    {ELogicResType.eStart, -fuelReqCost},
                    {ELogicResType.Health, -healthReqCost},
                    {ELogicResType.Jeep, -jeepReqCost},
                }, EResChangeReason.travelCost);
                (WinLoseManager.Instance as WinLoseManager_Scenario6).IsGiveUp = true;
                popUp.Button_Left.onClick.RemoveAllListeners();
                popUp.Button_Right.onClick.RemoveAllListeners();
                UIManager.Instance.ShowPanel(UIPanelType.PopUp_MessageBoxBlue, false);
            });
            return;
        }

        SoundManager.PlaySFX("ui_explore");

        LogicResManager.Instance.ChangeCurResValue(new Dictionary<ELogicResType, int>
        {
            {ELogicResType.eStart, -fuelReqCost},
            {ELogicResType.Health, -healthReqCost},
            {ELogicResType.Jeep, -jeepReqCost},
        }, EResChangeReason.travelCost);

        // Must be read before the index is recorded below; otherwise every area would count as
        // already visited.
        bool isVisited = IsVisited(nIndexId);

        int currentBlockId = TravelManager.Instance.CurrentBlock.blockId;
        if (false == m_ExploredHistory.ContainsKey(currentBlockId))
        {
            m_ExploredHistory.Add(currentBlockId, new HashSet<int>());
        }
        m_ExploredHistory[currentBlockId].Add(nIndexId);

        // Days advance by the area's explore time before any event runs.
        TravelManager.Instance.AddDays(explorattr.Explore_Time);

        // Starts this exploration's pending list fresh.
        mRunningEventList.Clear();

        // Basic Normal Events
        RunningEvent runningEvtBasic = Singleton<LastSurvivorEventManager>.Instance.SelectEventFromGroup(isVisited
            ? explorattr.RepeatBasicEventGroupID
            : explorattr.BasicEventGroupID);
        // A null draw means the group yielded no event. The basic group is the repeat one when
        // this area index was visited before in this block.
        if (null != runningEvtBasic)
        {
            runningEvtBasic.IsSpecial = false;
            mRunningEventList.Add(runningEvtBasic);
        }

        // The special event is drawn whatever the visit history; when one is drawn, it raises
        // EventCount, requests the result popup, and records its localization key for that popup.
        RunningEvent reEvent = Singleton<LastSurvivorEventManager>.Instance.SelectEventFromGroup(explorattr.SpecialEventGroupID);
        if (null != reEvent)
        {
            EventCount++;
            reEvent.IsSpecial = true;
            mRunningEventList.Add(reEvent);
            Singleton<EventResultCounter>.Instance.NeedPopupResult = true;
            Singleton<EventResultCounter>.Instance.StatsticsEventLoc(reEvent.Config.EventLOC);
        }

        // If Execute finished an event at once, its callback would remove from mRunningEventList
        // during the loop; iterating a copy keeps the indexes stable.
        List<RunningEvent> copyListRef = new List<RunningEvent>();
        copyListRef.AddRange(mRunningEventList);
        for (int i = 0; i < copyListRef.Count; i++)
        {
            RunningEvent runningEvt = copyListRef[i];
            runningEvt.Execute(OnEventFinished);
        }
    }

    /// <summary>
    /// Checks only the current block, so an area index visited in another block does not count.
    /// </summary>
    public bool IsVisited(int nIndexId)
    {
        int blockId = TravelManager.Instance.CurrentBlock.blockId;
        if (!m_ExploredHistory.ContainsKey(blockId))
            return false;

        bool ret = m_ExploredHistory[blockId].Contains(nIndexId);
        return ret;
    }

    /// <summary>
    /// Called as each event finishes. Only when the last pending event is gone does it show
    /// results, and the event-result panel takes precedence over the loot inventory.
    /// </summary>
    private void OnEventFinished(RunningEvent evt)
    {
        mRunningEventList.Remove(evt);
        if (mRunningEventList.Count == 0)
        {
            // 有入屏内容，则需要先显示入屏，
            if (Singleton<EventResultCounter>.Instance.NeedPopupResult)
            {
                var arg = new Panel_EventResult.Arg();
                arg.Description = LocalizationManager.Instance.GetText(Singleton<EventResultCounter>.Instance.EventLoc);
                arg.ItemChange = Singleton<EventResultCounter>.Instance.ItemChangeDic;
                arg.ResChange = Singleton<EventResultCounter>.Instance.ResChangeDic;

                UIManager.Instance.ShowPanel(UIPanelType.EventResult, true);
                var panel = UIManager.Instance.GetPanel(UIPanelType.EventResult) as Panel_EventResult;
                panel.Show(arg);
            }
            // 没有入屏则直接弹道具窗
            else if (Singleton<EventResultCounter>.Instance.NeedShowLootPanel)
            {
                UIManager.Instance.ShowPanel(UIPanelType.Inventory, true);
                var panel = UIManager.Instance.GetPanel(UIPanelType.Inventory) as Panel_Inventory;
                panel.SetLayoutDrop(true);
                // Only the loot branch clears the counter here; the result-panel branch does not
                // clear it in this method.
                Singleton<EventResultCounter>.Instance.Clear();
            }
        }
    }

    /// <summary>
    /// Clears history, the special-event count and pending events.
    /// </summary>
    public void Reset()
    {
        EventCount = 0;
        m_ExploredHistory.Clear();
        mRunningEventList.Clear();
    }

    /// <summary>
    /// Turns an enum member into its numeric string key; e.g. eEventCount becomes "1".
    /// </summary>
    private string T(SaveLoadItem item)
    {
        return ((int) item).ToString();
    }

    public Dictionary<string, object> Serialize(SerializationContext context)
    {
        Dictionary<string, object> serializeData = new Dictionary<string, object>();
        Dictionary<string, object> exploredAreaCountSerializeData = new Dictionary<string, object>();
        // Each set is stored as a list of ints under the block id as a string key; e.g. block 12
        // with areas {3, 5} becomes "12" -> [3, 5].
        foreach (KeyValuePair<int, HashSet<int>> kvp in m_ExploredHistory)
        {
            int blockId = kvp.Key;
            HashSet<int> exploredAreaSet = kvp.Value;
            List<int> exploredAreaList = new List<int>();
            exploredAreaList.AddRange(exploredAreaSet);
            exploredAreaCountSerializeData.Add(blockId.ToString(), exploredAreaList);
        }

        serializeData[T(SaveLoadItem.eExploredArea)] = exploredAreaCountSerializeData;

        serializeData[T(SaveLoadItem.eEventCount)] = EventCount;
        
        return serializeData;
    }

    public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
    {
        // When the explored entry is absent, the empty dictionary leaves the history empty.
        Dictionary<string, object> exploredAreaCountData = new Dictionary<string, object>();
        if (data.ContainsKey(T(SaveLoadItem.eExploredArea)))
        {
            exploredAreaCountData = data[T(SaveLoadItem.eExploredArea)] as Dictionary<string, object>;
        }

        // History is replaced, not merged with what was there.
        m_ExploredHistory = new Dictionary<int, HashSet<int>>();
        foreach (var kvp in exploredAreaCountData)
        {
            int blockId = Convert.ToInt32(kvp.Key);
            // Lists come back as List<object>, and each element is converted with Convert.ToInt32,
            // so numbers stored as any numeric type restore as ints.
            List<object> serializedExploredAreaList = kvp.Value as List<object>;
            HashSet<int> exploredAreaSet = new HashSet<int>();
            for (int i = 0; i < serializedExploredAreaList.Count ; i++)
            {
                exploredAreaSet.Add(Convert.ToInt32(serializedExploredAreaList[i]));
            }

            m_ExploredHistory.Add(blockId,exploredAreaSet);
        }
        
        EventCount = Convert.ToInt32(data[T(SaveLoadItem.eEventCount)]);
    }
}
