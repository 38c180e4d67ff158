/*
 * Queue unit that shows the event panel in layout 3 with the given title, content and picture, and
 * finishes when the panel is closed.
 */
using Assets.Script.UI;
using Assets.Script.Manager.General;
using Assets.Script.Localization;

public class TravelDisplay_Story : DisplayBase
{
    public string TitleLoc;
    public string ContentLoc;
    public string SpritePath;

    public TravelDisplay_Story()
    {
        DisplayType = DisplayType.eStoryPanel;
    }

    public override void Start()
    {
        base.Start();

        UIManager.Instance.ShowPanel(UIPanelType.Event, true);
        Panel_Event panel = UIManager.Instance.GetPanel(UIPanelType.Event) as Panel_Event;
        // Title and content are passed through as given, not looked up through
        // LocalizationManager.
        panel.ShowLayout3(new Layout1Arg()
        {
            titleLoc = TitleLoc,
            contentLoc = ContentLoc,
            picPath = SpritePath,
            onClose = () =>
            {
                IsFinished = true;
            },
        });
    }
}
