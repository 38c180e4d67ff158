/*
 * A news type that sets NeedShowPanel to true when initialized.
 */
namespace Assets.Script.Data
{
    public class NewsPopup : BaseNews
    {
        public NewsPopup()
        {

        }

        public override void Initialize()
        {
            NeedShowPanel = true;
        }
    }
}
