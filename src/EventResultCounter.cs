// What the events of one exploration changed (resources, items, the result text): read by the explore result popup and the loot panel.
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;

/// <summary>
/// Holds the changes of one exploration only. Clear must run between explorations or the counts
/// pile up.
/// </summary>
public class EventResultCounter : Singleton<EventResultCounter>
{
    public Dictionary<ELogicResType, int> ResChangeDic { get; set; }
    public Dictionary<int, int> ItemChangeDic { get; set; }
    // a special event happened: show the result popup
    public bool NeedPopupResult { get; set; }
    // items were found: show the loot panel
    public bool NeedShowLootPanel { get; set; }
    // the result text of the special event
    public string EventLoc { get; set; }

    /// <summary>
    /// Clear runs here so the dictionaries are never null.
    /// </summary>
    public EventResultCounter()
    {
        Clear();
    }

    public void Clear()
    {
        ResChangeDic = new Dictionary<ELogicResType, int>();
        ItemChangeDic = new Dictionary<int, int>();
        NeedPopupResult = false;
        NeedShowLootPanel = false;
        EventLoc = string.Empty;
    }

    public void StatsticsEventLoc(string loc)
    {
        EventLoc = loc;
    }

    /// <summary>
    /// A missing key counts as 0. Adding -3 to an absent key stores -3.
    /// </summary>
    public static void Add<TKey>(Dictionary<TKey, int> dic, TKey key, int change)
    {
        int old;
        dic.TryGetValue(key, out old);
        dic[key] = old + change;
    }
}
