/*
 * Objective panel that only reports its panel type and the Normal time type; showing and hiding
 * run no code.
 */
using UnityEngine;
using Assets.Script.UI;

public class Panel_Objective : UIPanelBase
{

	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}
    public override UIPanelType GetPanelType()
    {
        return UIPanelType.Objective;
    }
    public override UITimeType GetTimeType()
    {
        return UITimeType.Normal;
    }

    override public void OnShowPanel()
    {

    }

    override public void OnHidePanel()
    {

    }
}
