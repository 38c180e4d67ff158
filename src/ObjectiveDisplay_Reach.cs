/*
 * Queue unit that shows the event panel announcing an objective, titled with the current day count
 * and showing the localized detail text; closing the panel marks the unit finished.
 */
using Assets.Script.UI;
using Assets.Script.Manager.General;
using Assets.Script.Localization;

public class ObjectiveDisplay_Reach : DisplayBase
{
    public string LocDetailTitle, LocDetail, PicName;

    public ObjectiveDisplay_Reach()
    {
        DisplayType = DisplayType.eObjectiveStartPanel;
    }

    public override void Start()
    {
        base.Start();

        UIManager.Instance.ShowPanel(UIPanelType.Event, true);
        Panel_Event panel = UIManager.Instance.GetPanel(UIPanelType.Event) as Panel_Event;
        var arg = new Layout1Arg()
        {
            titleLoc = LocalizationManager.Instance.GetText(@"LOC_ResultPage_Day") + TravelManager.Instance.DayCount,
            contentLoc = LocalizationManager.Instance.GetText(LocDetail),
            picPath = PicName,
            onClose = () =>
            {
                IsFinished = true;
            },
        };

        // A PicName of "-1" selects layout 3 instead of layout 1.
        if (PicName == "-1")
            panel.ShowLayout3(arg);
        else
            panel.ShowLayout1(arg);

    }
}
