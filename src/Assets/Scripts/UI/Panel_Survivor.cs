/*
 * Declares a UI panel that reports the Survivor panel type and normal time type, with empty
 * lifecycle and show/hide hooks.
 */
using UnityEngine;
using Assets.Script.UI;
using UnityEngine.UI;

public class Panel_Survivor : UIPanelBase
{
    void Start()
    {
    }

    void Update()
    {
    }

    public override Assets.Script.UI.UIPanelType GetPanelType()
    {
        return UIPanelType.Survivor;
    }

    public override Assets.Script.UI.UITimeType GetTimeType()
    {
        return UITimeType.Normal;
    }

    /// <summary>
    /// Showing or hiding this panel runs no panel-specific steps.
    /// </summary>
    public override void OnShowPanel()
    {
    }

    public override void OnHidePanel()
    {
    }
}
