/*
 * Shows the current in-game date in a panel that leaves game time untouched and hides itself five
 * seconds after it opens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Assets.Script.UI
{
	public class Panel_ShowTime:UIPanelBase
	{
		public Text timeText;

        public GameObject TopLeft;
        public GameObject BottomRight;

        public override UIPanelType GetPanelType() { return UIPanelType.InGame_ShowTime; }
        public override UITimeType GetTimeType() { return UITimeType.Keep; }

        public override void OnShowPanel()
        {
            timeText.text = Manager.TimeManager.Instance.GameTime.ToShortDateString();

			StartCoroutine(HidePanel());

            return;
		}
        
        public override void OnHidePanel ()
		{
            return;
		}
        
        IEnumerator HidePanel()
        {
            // WaitForSeconds counts scaled time, so the panel stays up while Time.timeScale is
            // zero.
            yield return new WaitForSeconds(5f);
            UIManager.Instance.ShowPanel(GetPanelType(), false);
        }
    }
}
