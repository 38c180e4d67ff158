// The ability map's learn button: a Button with the dark force icon, the cost and the caption the map colours and fills.
using UnityEngine.UI;

namespace Assets.Script.UI
{
	public class UIActiveButton : Button
	{
		public Image DarkForceIcon;
		public Text CostText;
		public Text Text;
	}
}
