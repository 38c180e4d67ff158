/*
 * Shows the state of the first active COP-type world reaction: a title and agenda line, a
 * countdown and, for votes, one awareness bar per region plus a majority result. Awake caches
 * every child widget by its hierarchy path. In the SCENARIO2 scene, Awake also hides the bars, the
 * result and the red strip, and rearranges the rest. OnEnable and Update call UpdatePanel, which
 * scans WorldManager's active reaction list and deactivates the panel when nothing matches. For
 * each region, UpdatePanel asks SetBarInform for that region's row of widgets by id, then fills
 * and toggles the row from the region's awareness and destroyed state.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Script.Manager;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager.General;

namespace Assets.Script.UI
{
    public class Panel_COP : MonoBehaviour
    {
        /// <summary>
        /// Title and agenda line; both reaction types set them, and the scenario-three type uses
        /// its own description keys.
        /// </summary>
        UnityEngine.UI.Text titleText;
        UnityEngine.UI.Text subTitle;

        //vote
        UnityEngine.UI.Text resultText;
        /// <summary>
        /// Shadow copy of resultText; after every vote update it gets the same string and colour,
        /// so the two always match.
        /// </summary>
        UnityEngine.UI.Text resultBgText;
        /// <summary>
        /// Countdown line, filled from the reaction's countdownTurn after either branch of
        /// UpdatePanel.
        /// </summary>
        UnityEngine.UI.Text timeText;

        //vote
        Image awarenessBarProgress_1;
        /// <summary>
        /// Six rows of per-region widgets follow, numbered by region id 1 to 6, and SetBarInform
        /// picks one row by id. The awareness bar shows the region's own awareness, the condition
        /// bar the lesser of that and the required share, and the yes/no objects mark whether the
        /// region meets the share.
        /// </summary>
        Image conditionBarProgress_1;
        GameObject positiveText_1;
        GameObject negtiveText_1;

        Image awarenessBarProgress_2;
        Image conditionBarProgress_2;
        GameObject positiveText_2;
        GameObject negtiveText_2;

        Image awarenessBarProgress_3;
        Image conditionBarProgress_3;
        GameObject positiveText_3;
        GameObject negtiveText_3;

        Image awarenessBarProgress_4;
        Image conditionBarProgress_4;
        GameObject positiveText_4;
        GameObject negtiveText_4;

        Image awarenessBarProgress_5;
        Image conditionBarProgress_5;
        GameObject positiveText_5;
        GameObject negtiveText_5;

        Image awarenessBarProgress_6;
        Image conditionBarProgress_6;
        GameObject positiveText_6;
        GameObject negtiveText_6;


        /// <summary>
        /// One alive and one dead icon per region row; after a vote update, exactly one icon of
        /// each pair is active.
        /// </summary>
        GameObject aliveIcon_1;
        GameObject aliveIcon_2;
        GameObject aliveIcon_3;
        GameObject aliveIcon_4;
        GameObject aliveIcon_5;
        GameObject aliveIcon_6;

        GameObject deadIcon_1;
        GameObject deadIcon_2;
        GameObject deadIcon_3;
        GameObject deadIcon_4;
        GameObject deadIcon_5;
        GameObject deadIcon_6;

        /// <summary>
        /// Horizontal range of the red strip: its local x is interpolated from startBgX at a
        /// required share of zero to endBgX at a share of one. Both are public, so the scene may
        /// override these defaults.
        /// </summary>
        public float startBgX = -37f;
        public float endBgX = 150f;

        /// <summary>
        /// Game time recorded when the panel is enabled; Update compares against it to skip
        /// refreshes while the time has not moved.
        /// </summary>
        int previousGameTime;

        /// <summary>
        /// Red strip moved sideways by UpdatePanel to show the required share.
        /// </summary>
        GameObject redBgObj;

        void Awake()
        {
            // All lookups run once, here, by fixed child paths. If a child is renamed or moved in
            // the prefab, FindChild returns null and the chained GetComponent call throws,
            // breaking Awake.
            titleText = transform.FindChild("Title/Text").GetComponent<Text>();
            subTitle = transform.FindChild("Subtitle/Text").GetComponent<Text>();

            resultText = transform.FindChild("Result/Text").GetComponent<Text>();
            resultBgText = transform.FindChild("Result/Text_Bg").GetComponent<Text>();
            timeText = transform.FindChild("time/Text").GetComponent<Text>();
            redBgObj = transform.FindChild("BackImg_Red_Mask/BackImg_Red").gameObject;

            awarenessBarProgress_1 = transform.FindChild("Bars/AwarenessStats_1/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_1 = transform.FindChild("Bars/AwarenessStats_1/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_1 = transform.FindChild("Bars/AwarenessStats_1/Text_yes").gameObject;
            negtiveText_1 = transform.FindChild("Bars/AwarenessStats_1/Text_no").gameObject;
            aliveIcon_1 = transform.FindChild("Bars/AwarenessStats_1/Icon/Foreground").gameObject;
            deadIcon_1 = transform.FindChild("Bars/AwarenessStats_1/Icon/DeadForground").gameObject;

            awarenessBarProgress_2 = transform.FindChild("Bars/AwarenessStats_2/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_2 = transform.FindChild("Bars/AwarenessStats_2/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_2 = transform.FindChild("Bars/AwarenessStats_2/Text_yes").gameObject;
            negtiveText_2 = transform.FindChild("Bars/AwarenessStats_2/Text_no").gameObject;
            aliveIcon_2 = transform.FindChild("Bars/AwarenessStats_2/Icon/Foreground").gameObject;
            deadIcon_2 = transform.FindChild("Bars/AwarenessStats_2/Icon/DeadForground").gameObject;

            awarenessBarProgress_3 = transform.FindChild("Bars/AwarenessStats_3/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_3 = transform.FindChild("Bars/AwarenessStats_3/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_3 = transform.FindChild("Bars/AwarenessStats_3/Text_yes").gameObject;
            negtiveText_3 = transform.FindChild("Bars/AwarenessStats_3/Text_no").gameObject;
            aliveIcon_3 = transform.FindChild("Bars/AwarenessStats_3/Icon/Foreground").gameObject;
            deadIcon_3 = transform.FindChild("Bars/AwarenessStats_3/Icon/DeadForground").gameObject;

            awarenessBarProgress_4 = transform.FindChild("Bars/AwarenessStats_4/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_4 = transform.FindChild("Bars/AwarenessStats_4/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_4 = transform.FindChild("Bars/AwarenessStats_4/Text_yes").gameObject;
            negtiveText_4 = transform.FindChild("Bars/AwarenessStats_4/Text_no").gameObject;
            aliveIcon_4 = transform.FindChild("Bars/AwarenessStats_4/Icon/Foreground").gameObject;
            deadIcon_4 = transform.FindChild("Bars/AwarenessStats_4/Icon/DeadForground").gameObject;

            awarenessBarProgress_5 = transform.FindChild("Bars/AwarenessStats_5/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_5 = transform.FindChild("Bars/AwarenessStats_5/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_5 = transform.FindChild("Bars/AwarenessStats_5/Text_yes").gameObject;
            negtiveText_5 = transform.FindChild("Bars/AwarenessStats_5/Text_no").gameObject;
            aliveIcon_5 = transform.FindChild("Bars/AwarenessStats_5/Icon/Foreground").gameObject;
            deadIcon_5 = transform.FindChild("Bars/AwarenessStats_5/Icon/DeadForground").gameObject;

            awarenessBarProgress_6 = transform.FindChild("Bars/AwarenessStats_6/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_6 = transform.FindChild("Bars/AwarenessStats_6/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_6 = transform.FindChild("Bars/AwarenessStats_6/Text_yes").gameObject;
            negtiveText_6 = transform.FindChild("Bars/AwarenessStats_6/Text_no").gameObject;
            aliveIcon_6 = transform.FindChild("Bars/AwarenessStats_6/Icon/Foreground").gameObject;
            deadIcon_6 = transform.FindChild("Bars/AwarenessStats_6/Icon/DeadForground").gameObject;

            // In the SCENARIO2 scene only the title, subtitle and countdown stay visible, so the
            // frame is shrunk and those three are moved into it. UpdatePanel still writes to the
            // hidden widgets.
            if(SceneManager.Instance.GetCurrentSceneType == ESceneType.SCENARIO2)
            {
                transform.FindChild("BackImg_Red_Mask").gameObject.SetActive(false);
                transform.FindChild("Bars").gameObject.SetActive(false);
                transform.FindChild("Result").gameObject.SetActive(false);

                transform.FindChild("Title").localPosition = new Vector3(5, 145, 0);
                transform.FindChild("Subtitle").localPosition = new Vector3(5, 65, 0);
                transform.FindChild("time").localPosition = new Vector3(0, -122, 0);

                transform.FindChild("BackImg").GetComponent<RectTransform>().sizeDelta = new Vector3(420, 450);
            }
        }


        void OnEnable()
        {
            // Refresh first so the panel shows current data, or hides itself if no COP reaction is
            // active, then store the time that Update compares against.
            UpdatePanel();
            previousGameTime = TimeManager.Instance.gameTime;
        }

        void Update()
        {
            // No refresh while game time still equals the value stored in OnEnable.
            if (previousGameTime == TimeManager.Instance.gameTime)
            {
                return;
            }
            UpdatePanel();
        }




        /// <summary>
        /// Rebuilds the whole panel from the first COP_VOTE or COP_SCENARIO3 reaction in list
        /// order; if several are active, the earliest one wins.
        /// </summary>
        void UpdatePanel()
        {
            WorldReactionData target = null;

            for (int ii = 0; ii < WorldManager.Instance.activeReactionList.Count; ii++)
            {
                if (WorldManager.Instance.activeReactionList[ii].type == WorldReactionType.COP_VOTE ||
                    WorldManager.Instance.activeReactionList[ii].type == WorldReactionType.COP_SCENARIO3								)
                {
                    target = WorldManager.Instance.activeReactionList[ii];
                    break;
                }
            }

            // Without a matching reaction the panel switches itself off, which also stops Update
            // until something enables it again.
            if (target == null)
            {
                gameObject.SetActive(false);
                return;
            }
			if(target.type == WorldReactionType.COP_SCENARIO3)
			{
				titleText.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_title");
				// A region id of 0 selects the description without a region. Any other id is
				// appended to the abbreviation key, e.g. 3 gives LOC_UI_Ability_Tab_Abbr_3, and
				// that text fills the format slot. This branch leaves the bars and the result
				// untouched.
				if(target.reduceCarbonRegionId == 0)
				{
					subTitle.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_Description_Scenario3_2");
				}
				else
				{
					subTitle.text = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_Description_Scenario3_1") , LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + target.reduceCarbonRegionId));
				}
			}
			else
			{
				// A banFlag of 1 picks the ban agenda text and any other value the restrict text;
				// both format in the localized group name.
				if(target.banFlag == 1)
				{
					titleText.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_title");
					subTitle.text = string.Format( LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_agenda_ban") , LocalizationManager.Instance.GetText(target.locGroupName));
				}
				else
				{
					titleText.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_title");
					subTitle.text = string.Format( LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_agenda_restrict") , LocalizationManager.Instance.GetText(target.locGroupName));
				}
				float positiveCount = 0;
				float totalRegionCount = 0;
				// Required awareness share as a fraction of one; it positions the red strip and
				// caps each condition bar.
				float positivePercent = target.completeAwareness / 100;

				Vector3 temp = redBgObj.transform.localPosition;
				// Linear map: with the default range, a positivePercent of 0.6 gives -37 + 187 ×
				// 0.6 = 75.2.
				temp.x = startBgX + (endBgX - startBgX) * (positivePercent);
				redBgObj.transform.localPosition = temp;



				// Walks every region in the dictionary. The totals count only regions that are not
				// destroyed, so destroyed regions neither vote nor count toward the majority.
				foreach (Region item in WorldManager.Instance.GetRegionDictionary().Values)
				{
					Image fillAmount = null;
					Image fillAmountCondition = null;
					GameObject yesText = null;
					GameObject noText = null;
					GameObject aliveIcon = null;
					GameObject deadIcon = null;


					// Fills the six locals with the widget row for this region's id; ids outside 1
					// to 6 leave them null.
					SetBarInform(item.regionId, ref fillAmount, ref fillAmountCondition, ref yesText, ref noText, ref aliveIcon, ref deadIcon);


					if(item.GetRegionDestroyed() == false)
					{
						totalRegionCount += 1;
						aliveIcon.SetActive(true);
						deadIcon.SetActive(false);

						float awarenessValue = item.GetAwarenessPercent;

						fillAmount.fillAmount = awarenessValue;

						// The condition bar is the smaller of the region's awareness and the
						// required share. With a required 0.6, awareness 0.4 gives 0.4 and
						// awareness 0.8 gives 0.6.
						if(positivePercent < awarenessValue)
						{
							fillAmountCondition.fillAmount = positivePercent;
						}
						else
						{
							fillAmountCondition.fillAmount = awarenessValue;
						}

						// A region votes yes when its awareness is at or above the required share,
						// so an exact match counts as yes.
						if(awarenessValue >= target.completeAwareness / 100.0f)
						{
							positiveCount += 1;
							yesText.SetActive(true);
							noText.SetActive(false);
						}
						else
						{
							yesText.SetActive(false);
							noText.SetActive(true);
						}
					}
					else
					{
						// Destroyed regions show the dead icon, empty bars and neither vote label.
						aliveIcon.SetActive(false);
						deadIcon.SetActive(true);

						fillAmount.fillAmount = 0;
						fillAmountCondition.fillAmount = 0;

						yesText.SetActive(false);
						noText.SetActive(false);
					}

				}

				// Majority rule where a tie passes: 3 yes votes of 6 living regions gives 0.5 and
				// a positive result, while 2 of 5 gives 0.4 and a negative one. With no living
				// region the ratio is 0/0, which is NaN, so the comparison is false and the
				// negative text shows.
				if(positiveCount / totalRegionCount >= 0.5f)
				{
					resultText.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_Vote_Positive").ToUpper();
					resultText.color = new Color(0.1f, 0.65f, 0.8f);
				}
				else
				{
					resultText.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_Vote_Negative").ToUpper();
					resultText.color = new Color(0.79f, 0.05f, 0.05f);				
				}

				resultBgText.text = resultText.text;
				resultBgText.color = resultText.color;
			}
            // The countdown is written for both reaction types, after either branch.
            timeText.text = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_countdown"), target.countdownTurn);
        }

        /// <summary>
        /// Maps a region id to its row of cached widgets through the ref parameters. Only ids 1 to
        /// 6 match a case, so any other id leaves the caller's values unchanged, which means null
        /// in UpdatePanel.
        /// </summary>
        void SetBarInform(int regionId, ref Image fillAmount, ref Image fillAmountCondition, ref GameObject yesText, ref GameObject noText, ref GameObject aliveIcon, ref GameObject deadIcon)
        {
            switch (regionId)
            {
                case 1:
                    fillAmount = awarenessBarProgress_1;
                    fillAmountCondition = conditionBarProgress_1;
                    yesText = positiveText_1;
                    noText = negtiveText_1;
                    aliveIcon = aliveIcon_1;
                    deadIcon = deadIcon_1;
                    break;

                case 2:
                    fillAmount = awarenessBarProgress_2;
                    fillAmountCondition = conditionBarProgress_2;
                    yesText = positiveText_2;
                    noText = negtiveText_2;
                    aliveIcon = aliveIcon_2;
                    deadIcon = deadIcon_2;
                    break;

                case 3:
                    fillAmount = awarenessBarProgress_3;
                    fillAmountCondition = conditionBarProgress_3;
                    yesText = positiveText_3;
                    noText = negtiveText_3;
                    aliveIcon = aliveIcon_3;
                    deadIcon = deadIcon_3;
                    break;

                case 4:
                    fillAmount = awarenessBarProgress_4;
                    fillAmountCondition = conditionBarProgress_4;
                    yesText = positiveText_4;
                    noText = negtiveText_4;
                    aliveIcon = aliveIcon_4;
                    deadIcon = deadIcon_4;
                    break;

                case 5:
                    fillAmount = awarenessBarProgress_5;
                    fillAmountCondition = conditionBarProgress_5;
                    yesText = positiveText_5;
                    noText = negtiveText_5;
                    aliveIcon = aliveIcon_5;
                    deadIcon = deadIcon_5;
                    break;

                case 6:
                    fillAmount = awarenessBarProgress_6;
                    fillAmountCondition = conditionBarProgress_6;
                    yesText = positiveText_6;
                    noText = negtiveText_6;
                    aliveIcon = aliveIcon_6;
                    deadIcon = deadIcon_6;
                    break;
            }
        }
    }
}
