/*
 * Shows the state of each skill slot when the panel opens and plays the unlock animation for a
 * newly earned slot. For each animator, index i stands for slot i+1: an equipped slot shows its
 * skill's icon loaded from Resources, an unlocked empty slot shows the red frame, any other slot
 * the grey one. Animators stay disabled until UnLockSlot records the slot in SkillMapManager,
 * saves, and enables that slot's animator.
 */
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Manager.General;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Script.UI
{
    public class Panel_SlotReward : UIPanelBase
    {
        public List<Animator> SlotAnimators;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.SlotReward;
        }
        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }
        public override void OnShowPanel()
        {
            for (int i = 0; i < SlotAnimators.Count; i++)
            {
                // Every marker is hidden and the animator disabled first, so only the branch below
                // decides what the slot shows.
                SlotAnimators[i].enabled = false;
                Transform trans = SlotAnimators[i].transform;
                Transform slot_new = trans.FindChild("slot_red/slot_new");
                Transform slot_red = trans.FindChild("slot_red");
                Transform skill_icon = trans.FindChild("skill_icon");
                Transform slot_grey = trans.FindChild("slot_grey");

                slot_new.gameObject.SetActive(false);
                slot_red.gameObject.SetActive(false);
                skill_icon.gameObject.SetActive(false);
                slot_grey.gameObject.SetActive(false);

                int slot_id = i + 1;
                if (SkillMapManager.Instance.EquippedSkillDic.ContainsKey(slot_id))
                {
                    skill_icon.gameObject.SetActive(true);
                    SkillMapIconData iconData = SkillMapManager.Instance.GetSkillMapIconData(SkillMapManager.Instance.EquippedSkillDic[slot_id]);
                    // With no icon data found, the skill icon stays visible with whatever sprite
                    // it already had.
                    if (iconData != null)
                    {
                        Sprite sprite = Resources.Load<Sprite>(iconData.IconPathNormal);
                        skill_icon.GetComponent<Image>().sprite = sprite;
                    }
                }
                else if (SkillMapManager.Instance.UnlockedSlots.Contains(slot_id))
                {
                    slot_red.gameObject.SetActive(true);
                }
                else
                {
                    slot_grey.gameObject.SetActive(true);
                }
            }
        }
        public override void OnHidePanel()
        {

        }

        public void UnLockSlot(int nSlotId)
        {
            // Accepts only 1-based IDs within the animator list; with three animators, 1 to 3 are
            // valid and anything else is ignored.
            if (nSlotId <= 0 || nSlotId > SlotAnimators.Count)
                return;
            SkillMapManager.Instance.UnlockedSlots.Add(nSlotId);
            // The unlock is saved before the animation starts.
            Singleton<SaveLoadManager>.Instance.Save(true);

            Animator animator = SlotAnimators[nSlotId - 1];
            animator.transform.FindChild("slot_grey").gameObject.SetActive(true);
            animator.transform.FindChild("slot_red").gameObject.SetActive(true);
            animator.transform.FindChild("slot_red/slot_new").gameObject.SetActive(true);
            animator.enabled = true;

        }

        /// <summary>
        /// Closes this panel and then the in-game result popup; the result popup is looked up
        /// through UIManager, not UIGeneralManager.
        /// </summary>
        public void OnClickOk()
        {
            UIGeneralManager.Instance.ShowPanel(GetPanelType(),false);
            Panel_ResultPopup panel = UIManager.Instance.GetPanel(UIPanelType.InGame_ResultPopup) as Panel_ResultPopup;
            panel.Close();
        }
    }
}
