/*
 * Base unit for the display queue: a subclass sets DisplayType, starts its work in Start, and sets
 * IsFinished when done.
 */
using Assets.Script.Manager.General;
using System;
using UnityEngine;

public class DisplayBase
{
    public DisplayType DisplayType;
    private bool m_bIsFinished = false;
    public bool IsFinished
    {
        get { return m_bIsFinished; }
        set
        {
            // OnFinished fires only on a change from false to true, so setting true again does
            // nothing.
            if (m_bIsFinished == value)
                return;

            m_bIsFinished = value;
            if (m_bIsFinished && null != OnFinished)
                OnFinished();
        }
    }

    public Action OnFinished;

    public virtual void Start()
    {
        // Resets the field directly, so a restarted unit can finish again without firing
        // OnFinished.
        m_bIsFinished = false;
    }

    public virtual void Update()
    {

    }
}
