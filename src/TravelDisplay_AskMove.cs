/*
 * Queue unit that shows the two-option choice panel with localized texts and a background. It
 * passes the player's bool choice to OnChoose and then marks itself finished.
 */
using Assets.Script.UI;
using Assets.Script.Manager.General;
using Assets.Script.Localization;

public class TravelDisplay_AskMove : DisplayBase
{
    public string TitleLoc;
    public string BGPath;
    public string Opt1Loc;
    public string Opt2Loc;

    public int TargetBlockId;
    public System.Action<bool> OnChoose;

    public TravelDisplay_AskMove()
    {
        DisplayType = DisplayType.eAskMovePanel;
    }

    public override void Start()
    {
        base.Start();

        Panel_MakeChoice.Arg arg = new Panel_MakeChoice.Arg();
        arg.Description = LocalizationManager.Instance.GetText(TitleLoc);
        arg.BGPath = BGPath;
        arg.Option1ButtonText = LocalizationManager.Instance.GetText(Opt1Loc);
        arg.Option2ButtonText = LocalizationManager.Instance.GetText(Opt2Loc);
        arg.OnMadeChoice = (ret) =>
        {
            // OnChoose runs before IsFinished is set, so its effects happen before the queue can
            // start the next unit.
            OnChoose(ret);
            IsFinished = true;
        };

        UIManager.Instance.ShowPanel(UIPanelType.MakeChoice, true);
        var panel = UIManager.Instance.GetPanel(UIPanelType.MakeChoice) as Panel_MakeChoice;
        panel.Show(arg);
    }
}
