/*
 * Plays queued display units one at a time. Update, when called, starts the next unit if none is
 * running; otherwise it ticks the current unit and moves on once the unit reports IsFinished.
 * Pending units stay sorted, so the lowest DisplayType value runs next.
 */
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LastSurvivorDisplayQueue : Singleton<LastSurvivorDisplayQueue>
{
    private class Comparer : IComparer<DisplayBase>
    {
        public int Compare(DisplayBase A, DisplayBase B)
        {
            // Returns B minus A, which sorts in descending order; e.g. types 3 and 1 order as [3,
            // 1], and ExecuteNext takes the last one, 1.
            return (int)B.DisplayType - (int)A.DisplayType;
        }
    }

    private DisplayBase m_CurrentDisplay;
    private Comparer m_Comparer = new Comparer();

    private List<DisplayBase> m_DisplayList = new List<DisplayBase>();

    public void AddUnit(DisplayBase unit)
    {
        m_DisplayList.Add(unit);
        m_DisplayList.Sort(m_Comparer);
    }

    public void Update()
    {
        if(null == m_CurrentDisplay)
        {
            ExecuteNext();
        }
        else
        {
            m_CurrentDisplay.Update();
            if (false == m_CurrentDisplay.IsFinished)
                return;

            m_CurrentDisplay = null;
            ExecuteNext();
        }
    }

    private void ExecuteNext()
    {
        if (m_DisplayList.Count == 0)
        {
            // all events are finished excuting
            return;
        }
        int index = m_DisplayList.Count - 1;
        m_CurrentDisplay = m_DisplayList[index];
        m_DisplayList.RemoveAt(index);

        m_CurrentDisplay.Start();
    }
}
