/*
 * Social share prompt: the share button calls the facebook OnLoginAndShare when SocialManager has
 * a facebook object, and both buttons then pass this panel's own type to
 * UIGeneralManager.ShowPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
	public class Panel_share : UIPanelBase {
		void Update () {
			
		}

		public override UIPanelType GetPanelType()
		{
			return UIPanelType.SocialShare;
		}

		public override UITimeType GetTimeType()
		{
			return UITimeType.Keep;
		}

		public override void OnShowPanel()
		{
        }

		public override void OnHidePanel()
		{            
            UIGeneralManager.Instance.ShowPanel(GetPanelType());
		}

		public void OnClickShare()
		{
			
			if(Assets.ServiceSocial.SocialManager.Instance.facebook != null)
			{
				Assets.ServiceSocial.SocialManager.Instance.facebook.OnLoginAndShare();
			}
            UIGeneralManager.Instance.ShowPanel(GetPanelType());
		}

		public void OnClickClose()
		{
			UIGeneralManager.Instance.ShowPanel(GetPanelType());
		}
	}
}
