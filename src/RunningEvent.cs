// A rolled scenario 6 event: runs its event_list_table rows (resource changes, item changes, choices) in the display queue and tallies what they changed.
using System;
using System.Collections.Generic;
using Assets.Script.Localization;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;

public class RunningEvent : DisplayBase
{
    public LastSurviviorEventGroupStatic Config { get; set; }
    public bool IsSpecial { get; set; }

    // rows still to run; a chosen option puts its outcome event's rows in front
    private readonly List<LastSurviviorEventStatic> m_Actions = new List<LastSurviviorEventStatic>();
    /// <summary>
    /// Set by a choice callback and consumed once by the next Update.
    /// </summary>
    private bool m_Resume;

    public RunningEvent()
    {
        DisplayType = DisplayType.eStoryPanel;
    }

    public void Execute(Action<RunningEvent> onFinished)
    {
        // Wraps the caller's callback so it receives this event when the queue finishes the unit.
        OnFinished = () => onFinished(this);
        Singleton<LastSurvivorDisplayQueue>.Instance.AddUnit(this);
    }

    public override void Start()
    {
        base.Start();
        // Clearing first means a restart never keeps rows from an earlier run.
        m_Actions.Clear();
        AddActions(Config.EventID);
        Run();
    }

    // a choice resumes on the queue's next frame, once its panel is closed
    public override void Update()
    {
        if (m_Resume)
        {
            m_Resume = false;
            Run();
        }
    }

    private void AddActions(int eventId)
    {
        List<LastSurviviorEventStatic> rows = LastSurviviorEventStaticMgr.Instance.GetList(eventId);
        // An unknown outcome id adds nothing, so the rows that are left simply go on.
        if (null != rows)
        {
            // With [A, B] left and outcome rows [X, Y], the order becomes X, Y, A, B.
            m_Actions.InsertRange(0, rows);
        }
    }

    // eModifyRes: Para_01..03 = fuel, health, jeep change; eModifyItem: Para_01 item id, Para_02 count (> 0 found as loot, < 0 taken from the inventory);
    // eMakeChoice: Para_01 text, Para_02 picture, Para_03/Para_05 option 1/2 text, Para_04/Para_06 option 1/2 outcome Event_ID, Para_07 item option 1 needs (0: none)
    private void Run()
    {
        while (m_Actions.Count > 0)
        {
            string[] p = m_Actions[0].ActionArgArr;
            EActionType type = (EActionType)m_Actions[0].ActionType;
            // The row is removed before it is handled, so a choice is not shown again on resume.
            m_Actions.RemoveAt(0);
            // Any other action type is dropped without effect.
            switch (type)
            {
                case EActionType.eModifyRes:
                    ModifyRes(p);
                    break;
                case EActionType.eModifyItem:
                    ModifyItem(Arg(p[0]), Arg(p[1]));
                    break;
                case EActionType.eMakeChoice:
                    ShowChoice(p);
                    return;
            }
        }
        // Only reached when no rows remain. A pending choice keeps the event unfinished.
        IsFinished = true;
    }

    private static void ModifyRes(string[] p)
    {
        Dictionary<ELogicResType, int> change = new Dictionary<ELogicResType, int>();
        Dictionary<ELogicResType, int> before = new Dictionary<ELogicResType, int>();
        // The row needs at least eCount arguments, or indexing p throws.
        for (int i = 0; i < (int)ELogicResType.eCount; i++)
        {
            if (Arg(p[i]) != 0)
            {
                change.Add((ELogicResType)i, Arg(p[i]));
                before.Add((ELogicResType)i, LogicResManager.Instance.GetCurResourceValue((ELogicResType)i));
            }
        }
        // The tally takes after minus before, so it records what the manager actually applied
        // rather than the amount requested.
        LogicResManager.Instance.ChangeCurResValue(change, EResChangeReason.blockEvent);
        foreach (KeyValuePair<ELogicResType, int> pair in before)
        {
            EventResultCounter.Add(Singleton<EventResultCounter>.Instance.ResChangeDic, pair.Key, LogicResManager.Instance.GetCurResourceValue(pair.Key) - pair.Value);
        }
    }

    private static void ModifyItem(int itemId, int count)
    {
        EventResultCounter counter = Singleton<EventResultCounter>.Instance;
        // Removals are negated so they tally as negative. A count of 0 records 0.
        int changed = count > 0 ? InventoryManager.Instance.AddLootItem(itemId, count) : count < 0 ? -InventoryManager.Instance.DeleteInventoryItem(itemId, -count) : 0;
        EventResultCounter.Add(counter.ItemChangeDic, itemId, changed);
        if (changed > 0)
        {
            counter.NeedShowLootPanel = true;
        }
    }

    // an option that needs an item asks on the choice panel (which greys it out without the item), else the event panel shows each option's resource outcome
    private void ShowChoice(string[] p)
    {
        Action<bool> onChoose = first =>
        {
            AddActions(Arg(first ? p[3] : p[5]));
            m_Resume = true;
        };
        // A missing or unparsable Para_07 counts as 0 and takes the event panel path.
        if (Arg(p[6]) > 0)
        {
            Panel_MakeChoice panel = UIManager.Instance.ShowPanel(UIPanelType.MakeChoice, true) as Panel_MakeChoice;
            panel.Show(new Panel_MakeChoice.Arg
            {
                Description = LocalizationManager.Instance.GetText(p[0]),
                BGPath = p[1],
                Option1ButtonText = LocalizationManager.Instance.GetText(p[2]),
                Option1DependItem = Arg(p[6]),
                Option2ButtonText = LocalizationManager.Instance.GetText(p[4]),
                OnMadeChoice = onChoose,
            });
        }
        else
        {
            Panel_Event panel = UIManager.Instance.ShowPanel(UIPanelType.Event, true) as Panel_Event;
            panel.ShowLayout2(new Layout2Arg
            {
                titleLoc = p[0],
                picPath = p[1],
                opt1ContentLoc = p[2],
                opt1ResChange = ResOutcome(Arg(p[3])),
                opt2ContentLoc = p[4],
                opt2ResChange = ResOutcome(Arg(p[5])),
                OnChoose = onChoose,
            });
        }
    }

    // the fuel, health and jeep change an outcome event makes
    private static int[] ResOutcome(int eventId)
    {
        int[] res = new int[(int)ELogicResType.eCount];
        List<LastSurviviorEventStatic> rows = LastSurviviorEventStaticMgr.Instance.GetList(eventId);
        for (int i = 0; null != rows && i < rows.Count; i++)
        {
            // Only eModifyRes rows add up. Two rows with fuel -2 and -3 show -5.
            for (int r = 0; rows[i].ActionType == (int)EActionType.eModifyRes && r < res.Length; r++)
            {
                res[r] += Arg(rows[i].ActionArgArr[r]);
            }
        }
        return res;
    }

    private static int Arg(string s)
    {
        int value;
        // A null or unparsable string leaves value at 0.
        int.TryParse(s, out value);
        return value;
    }
}
