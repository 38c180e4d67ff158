// The billboard icon of a region's government action (GA, or the shelters it builds): the region requirement icon's sibling, with the GA's popup.
using System.Collections.Generic;
using Assets.Script.Localization;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
	public class GovernmentIcon : RequirementIcon
	{
		public void UpdateGAIcon()
		{
			UpdateRRIcon();
		}

		/// <summary>
		/// A government action counts by the region it affects, a shelter build by the region where
		/// the shelter goes.
		/// </summary>
		private bool _IsGovernmentActionOfRegion(WorldReactionData data)
		{
			return (data.type == WorldReactionType.GOVERNMENT_ACTION && data.affectRegionId == regionId)
				|| (data.type == WorldReactionType.BUILD_SHELTER && data.shelterRegionId == regionId);
		}

		/// <summary>
		/// Looks up this region's first active government action or shelter build. When one newly
		/// appears, a pending hide is stopped, and a container already shown is switched off and on
		/// so its enable-time behaviour runs again. When it ends, the result's animation plays and
		/// the container is hidden. Returns true while an action is active.
		/// </summary>
		protected override bool _CheckRRState()
		{
			WorldReactionData data = WorldManager.Instance.activeReactionList.Find(_IsGovernmentActionOfRegion);
			if (data != null)
			{
				if (wData == null)
				{
					if (hideIconRoutine != null)
					{
						StopCoroutine(hideIconRoutine);
						hideIconRoutine = null;
					}
					if (iconContainer.activeSelf)
					{
						iconContainer.SetActive(false);
						iconContainer.SetActive(true);
					}
				}
				wData = data;
			}
			else
			{
				if (wData != null)
				{
					if (completeAnim != null)
					{
						playAnim = true;
						completeAnim.StopPlayback();
						// A successful action fires the "success" trigger, any other result fires
						// "fail".
						completeAnim.SetTrigger(wData.result == WorldReactionData.ResultType.SUCCESS ? "success" : "fail");
					}
					hideIconRoutine = StartCoroutine(HideIconContainer());
					wData = null;
				}
				HidePopup();
			}
			if (playAnim)
			{
				_RealizeIconPosition();
			}
			return data != null;
		}

		// the action's own title and text, as its news tells them, and its countdown
		protected override void _UpdatePopupPanel()
		{
			if (wData == null)
			{
				return;
			}
			// Example: a shelter build in region 3 looks up "LOC_UI_Ability_Tab_Abbr_3" for the
			// region's name.
			int region = wData.type == WorldReactionType.BUILD_SHELTER ? wData.shelterRegionId : wData.affectRegionId;
			string regionName = LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + region);
			// The goto button appears only for actions that modify abilities.
			gotoButton.SetActive(wData.modifyAblities.Count > 0);
			panelTitleText.text = NewsManager.Instance.FormatNewsText(LocalizationManager.Instance.GetText(wData.locTitleStart), new List<string> { regionName });
			// The content's arguments are, in list order, the region name, the full countdown and
			// the group name.
			panelContentText.text = NewsManager.Instance.FormatNewsText(LocalizationManager.Instance.GetText(wData.locContentStart),
				new List<string> { regionName, wData.maxCountdown.ToString(), LocalizationManager.Instance.GetText(wData.locGroupName) });
			panelTimeText.text = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_countdown"), wData.countdownTurn);
		}
	}
}
