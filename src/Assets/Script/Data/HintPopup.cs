
/*
 * A news item that marks itself on Initialize as needing its panel shown.
 */
namespace Assets.Script.Data
{
	public class HintPopup : BaseNews
	{
		public override void Initialize()
		{
			NeedShowPanel = true;
		}
	}
}
