/*
 * Draws up to three connector lines from one ability icon toward its prerequisite icons, listed in
 * the AbilityUIStatic row for ID. Initialize turns each line on when its prerequisite ID is above
 * zero and, when Parent is set, rotates, shifts and sizes it between the two icons. RefreshDisplay
 * then sets each line's CanvasGroup alpha from AbilityManager's learnt and unlocked sets, hiding
 * rumor-type skill lines that the parent panel does not allow.
 */
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Data;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    public class AbilityLine : MonoBehaviour
    {
        public Panel_AbilityMap Parent;
		public Panel_Leo ParentLeo;
        public int ID;
        /// <summary>
        /// The length in local units that a fill amount of 1 stands for. With 253, a 150-unit icon
        /// gap less the 24 units kept clear gives a fill of 126/253, about 0.5.
        /// </summary>
        public float LineLength = 253;

        public Image line1;
        public Image line2;
        public Image line3;

		private bool isExportSkill = false;
        public void RefreshDisplay()
        {
            AbilityUIStatic lineDetail = Singleton<StaticDataManager>.GetInstance().Get<AbilityUIStatic>(ID);
            checkLineDisplay(lineDetail.PreRequestAbilityId01, line1);
            checkLineDisplay(lineDetail.PreRequestAbilityId02, line2);
            checkLineDisplay(lineDetail.PreRequestAbilityId03, line3);
        }

        /// <summary>
        /// The alpha is chosen in priority order. Rumor gating comes first. Then 1 when both
        /// abilities are learnt, 0.4 when the prerequisite is learnt and this one only unlocked,
        /// 0.2 when the prerequisite is reached and this one is not, and 0.1 when neither is
        /// reached. A conditionId of zero or less leaves the alpha unchanged.
        /// </summary>
        public void checkLineDisplay(int conditionId, Image line)
        {
            if (conditionId > 0)
            {
                // Parent must be non-null here, and ID must be a key in AbilityDictionary.
                if (((AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_LEO) || AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_SLOWDOWN_LEO) && !Parent.CanShowLeo)
                {
                    line.GetComponent<CanvasGroup>().alpha = 0;
                    return;
                }
                else
                {
                    if (AbilityManager.Instance.AbilityDictionary[ID].skillType == SkillType.RUMOR_AWARENESS && !Parent.CanShowAwareness)
                    {
                        line.GetComponent<CanvasGroup>().alpha = 0;
                        return;
                    }
                }


                if (AbilityManager.Instance.LearntAbilities.Contains(conditionId) 
                    && AbilityManager.Instance.LearntAbilities.Contains(ID))
                {
                    line.GetComponent<CanvasGroup>().alpha = 1;

                }
                else if (AbilityManager.Instance.LearntAbilities.Contains(conditionId)
                    && AbilityManager.Instance.UnlockedAbilities.Contains(ID))
                {
                    line.GetComponent<CanvasGroup>().alpha = 0.4f;
                }
                else
                {
                    if (AbilityManager.Instance.LearntAbilities.Contains(conditionId)
                        || AbilityManager.Instance.UnlockedAbilities.Contains(conditionId))
                    {
                        if (!AbilityManager.Instance.UnlockedAbilities.Contains(ID)
                            && !AbilityManager.Instance.LearntAbilities.Contains(ID))
                        {
                            line.GetComponent<CanvasGroup>().alpha = 0.2f;
                            return;
                        }
                    }

                    // Other combinations, such as this ability unlocked while its prerequisite is
                    // not reached, keep the line's current alpha.
                    if (!AbilityManager.Instance.LearntAbilities.Contains(conditionId)
                        && !AbilityManager.Instance.UnlockedAbilities.Contains(conditionId)
                        && !AbilityManager.Instance.UnlockedAbilities.Contains(ID)
                        && !AbilityManager.Instance.LearntAbilities.Contains(ID))
                    {
                        line.GetComponent<CanvasGroup>().alpha = 0.1f;
                    }
                }
            }
        }
        public void Initialize()
        {
            AbilityUIStatic lineDetail = Singleton<StaticDataManager>.GetInstance().Get<AbilityUIStatic>(ID);

			isExportSkill = false;

            if (lineDetail.PreRequestAbilityId01 > 0)
            {
                line1.gameObject.SetActive(true);
                // Without a Parent there are no icon positions, so the line is only activated.
                if (Parent != null)
                {
                    SetLine(line1,
						Parent.iconTransDic[ID].transform.localPosition,
						Parent.iconTransDic[lineDetail.PreRequestAbilityId01].transform.localPosition);
                }	
            }
            else
            {
                line1.gameObject.SetActive(false);
            }


            if (lineDetail.PreRequestAbilityId02 > 0)
            {
                line2.gameObject.SetActive(true);
                if (Parent != null)
                {
                    SetLine(line2,
						Parent.iconTransDic[ID].transform.localPosition,
						Parent.iconTransDic[lineDetail.PreRequestAbilityId02].transform.localPosition);
                }
            }
            else
            {
                line2.gameObject.SetActive(false);
            }


            if (lineDetail.PreRequestAbilityId03 > 0)
            {
                line3.gameObject.SetActive(true);
                if (Parent != null)
                {
                    SetLine(line3,
						Parent.iconTransDic[ID].transform.localPosition,
						Parent.iconTransDic[lineDetail.PreRequestAbilityId03].transform.localPosition);
                }
            }
            else
            {
                line3.gameObject.SetActive(false);
            }
        }

        void SetLine(Image Line, Vector3 startPos, Vector3 endPos)
        {

            Vector3 UV = startPos - endPos;
            float ang = Vector3.Angle(UV, Vector3.right);

            // Vector3.Angle returns an unsigned 0 to 180 degrees. Adding 180 or mirroring by sign
            // turns it into a Z rotation that points the line's right axis at endPos. For example,
            // start (0,100) and end (0,0) give 90, then 270, pointing down.
            if ((startPos.y - endPos.y) >= 0)
            {

                ang = ang + 180;
            }
            else
            {
                ang = -ang + 180;
            }


            // Keeps 12 units clear at each icon. The length loses twice this radius, and the
            // line's start moves one radius toward endPos.
            float startRadius = 12;
            float length = ((endPos - startPos).magnitude - 2 * startRadius);

            Line.transform.localEulerAngles = new Vector3(0, 0, ang);


            Vector3 temp = Line.transform.localPosition;

            // Offsets from the line's existing localPosition rather than setting it absolutely.
            temp -= UV.normalized * startRadius;

            Line.transform.localPosition = temp;

            Line.fillAmount = length / LineLength;



        }
    }
}
