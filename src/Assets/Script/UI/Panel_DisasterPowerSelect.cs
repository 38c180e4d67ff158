/*
 * Lets the player view and fill disaster power slots before a scenario. OnShowPanel first unlocks
 * each slot that is free, belongs to the tutorial, or whose scenario was passed at the listed
 * difficulty, and saves once if any slot changed. It then rebuilds the icon, add and lock children
 * of every node from the sample objects and shows one of them based on SkillMapManager data. A
 * slot click stores its id in m_nCurrentEditSlotId, which the confirm, animation, getter and equip
 * methods read later: unlocked slots open the skill map, and locked ones open a purchase popup
 * paid in red planets. The close and play buttons hand control back to the difficulty popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Manager.General;
using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Skill;
using Assets.Script.Localization;


namespace Assets.Script.UI
{
    public class Panel_DisasterPowerSelect : UIPanelBase
    {
        /// <summary>
        /// These templates are cloned under every node as its icon, add and lock children. The
        /// templates themselves are deactivated in OnShowPanel so only the clones show.
        /// </summary>
        public GameObject LightSample;
        public GameObject AddSample;
        public GameObject GraySample;
		/// <summary>
		/// Node i holds slot i + 1, so slot ids are 1-based indexes into this list.
		/// </summary>
		public List<Transform> NodeTrans;
        public GameObject BtnDebugAddRP;
        public Text RPNumber = null;
        public GameObject UnLockPopup = null;
        public Text UnlockDesc = null;
        public Button ShopButton;//红星币少的时候显示的按钮
        public Button ConfirmButton;//红星币足够时显示的按钮

        //记录编辑的灾害能量槽
        private int m_nCurrentEditSlotId;
        public override UIPanelType GetPanelType() 
	    {
            return UIPanelType.DisasterPowerSelect;
	    }

	    public override UITimeType GetTimeType() 
	    {
            return UITimeType.Keep;
	    }
        
        public override void OnShowPanel() 
	    {
	        //第一步，对node进行匹配，通过前面保存的槽位解锁数据，更新当前槽位。
            //当有新匹配到槽位时，需要保存一次。
            bool needsave = false;
            // Table rows are matched to slots by position: row i describes slot i + 1.
            List<EmpowerSlotTableItem> listSlotItem = EmpowerSlotConfig.Instance.GetItemList();
            for (int i = 0; i < listSlotItem.Count; i ++)
            {
                int nslotId = i + 1;
                if (SkillMapManager.Instance.UnlockedSlots.Contains(nslotId))
                {
                    continue;
                }
                EmpowerSlotTableItem item = listSlotItem[i];
                // A price of zero or less makes the slot free, so it is unlocked without any
                // scenario check.
                if (item.UnlockPrice <= 0)
                {
                    SkillMapManager.Instance.UnlockedSlots.Add(nslotId);
                    needsave = true;
                    continue;
                }
                EScenarioType type = (EScenarioType)item.UnlockScenario;
                if (EScenarioType.TUTORIAL == type)
                {
                    SkillMapManager.Instance.UnlockedSlots.Add(nslotId);
                    needsave = true;
                    continue;
                }
                // A null list means there is no pass record for that scenario, so the slot stays
                // locked. For example, a row with scenario 2 and difficulty 3 unlocks only if
                // difficulty 3 is in the list for scenario 2.
                List<GameDifficulty> listPassdifficulty = ScenarioManager.Instance.GetPassDifficulty( type );
                if (listPassdifficulty == null)
                {
                    continue;
                }
                if (false == listPassdifficulty.Contains((GameDifficulty)item.UnlockDiffculty))
                {
                    continue;
                }
                SkillMapManager.Instance.UnlockedSlots.Add(nslotId);
                needsave = true;
            }
            // Saves once after the loop, and only when at least one slot was newly added.
            if (needsave)
            {
                SaveLoadManager.Instance.Save(true);
            }

            //灭掉所有节点底下的效果
            LightSample.SetActive(false);
            AddSample.SetActive(false);
            GraySample.SetActive(false);

            //把范围里当前技能首个技能ID的效果放在node底下
            for (int i = 0; i < NodeTrans.Count; i ++)
            {
                Transform tran = NodeTrans[i];
                int nSlotId = i + 1;

                // nSlotId is declared inside the loop, so each lambda captures its own slot id
                // rather than the last one.
                UnityAction action = new UnityAction(()=>{
                    OnClickSlot(nSlotId);
                });

                //跟新灯亮效果
                Transform iconTran = tran.FindChild("icon");
                if (null != iconTran)
                {
                    // Detaching before Destroy matters because Destroy takes effect at the end of
                    // the frame. A still-attached old child could be returned by later FindChild
                    // calls instead of the new clone.
                    iconTran.SetParent(null);
                    GameObject.Destroy(iconTran.gameObject);
                }
                GameObject newGoIcon = GameObject.Instantiate(LightSample) as GameObject;
                newGoIcon.name = "icon";
                newGoIcon.transform.SetParent(tran);
                newGoIcon.transform.localScale = Vector3.one;
                newGoIcon.transform.localPosition = Vector3.zero;
                newGoIcon.GetComponent<Button>().onClick.AddListener( action );


                //更新add效果
                Transform addTran = tran.FindChild("add");
                if (null != addTran)
                {
                    addTran.SetParent(null);
                    GameObject.Destroy(addTran.gameObject);
                }
                GameObject newGoAdd = GameObject.Instantiate(AddSample) as GameObject;
                newGoAdd.name = "add";
                newGoAdd.transform.SetParent(tran);
                newGoAdd.transform.localScale = Vector3.one;
                newGoAdd.transform.localPosition = Vector3.zero;
                newGoAdd.GetComponent<Button>().onClick.AddListener( action );
                // The add and lock animators stay off until PlayUnlockAnimation enables them for a
                // purchased slot.
                newGoAdd.GetComponent<Animator>().enabled = false;

                //更新lock效果
                Transform lockTran = tran.FindChild("lock");
                if (null != lockTran)
                {
                    lockTran.SetParent(null);
                    GameObject.Destroy(lockTran.gameObject);
                }
                GameObject newGoLock = GameObject.Instantiate(GraySample) as GameObject;
                newGoLock.name = "lock";
                newGoLock.transform.SetParent(tran);
                newGoLock.transform.localScale = Vector3.one;
                newGoLock.transform.localPosition = Vector3.zero;
                newGoLock.GetComponent<Button>().onClick.AddListener( action );
                newGoLock.GetComponent<Animator>().enabled = false;
                

                //根据SkillMapManager中技能的装备列表显示对应 灾害能量槽内容
                newGoIcon.SetActive(false);
                newGoAdd.SetActive(false);
                newGoLock.SetActive(false);
                // The order is equipped skill, then unlocked but empty, then locked, and a stored
                // id of 0 or less counts as empty. For example, slot 2 with skill 0 that is in
                // UnlockedSlots shows the add button.
                if (SkillMapManager.Instance.EquippedSkillDic.ContainsKey(nSlotId) 
                    && SkillMapManager.Instance.EquippedSkillDic[nSlotId] > 0)
                {
                    newGoIcon.SetActive(true);
                    _RefreshSlotIcons(nSlotId, SkillMapManager.Instance.EquippedSkillDic[nSlotId]);
                }
                else if (SkillMapManager.Instance.UnlockedSlots.Contains(nSlotId))
                {
                    newGoAdd.SetActive(true);
                }
                else
                {
                    newGoLock.SetActive(true);
                }
            }

            RPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
            UnLockPopup.SetActive(false);
            // The debug button is hidden on every showing, so OnClickDebugAddRP can't be reached
            // from this panel unless something re-enables it.
            BtnDebugAddRP.gameObject.SetActive(false);
	    }
        
	    public override void OnHidePanel() 
	    {}
        public void OnClickDebugAddRP() 
        {
            // Adds 5 red planets and refreshes the label.
            ScenarioManager.Instance.CurrentRedPlanetsNum += 5;
            RPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
        }

       
        /// <summary>
        /// 点击退出按钮
        /// </summary>
        public  void OnClickCloseButton()
        {
            SoundManager.PlaySFX("ui_click_cancel");
            // Reopens the difficulty popup before hiding this panel, then clears that popup's
            // isForbitClick flag.
            UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);

            (UIGeneralManager.Instance.GetPanel(UIPanelType.PopUp_Difficulty) as Panel_DifficultySelect).isForbitClick = false;
        }
        /// <summary>
        /// 点击play按钮
        /// </summary>
        public  void OnClickPlayButton()
        {
            SoundManager.PlaySFX("ui_general_click");
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
            (UIGeneralManager.Instance.GetPanel(UIPanelType.PopUp_Difficulty) as Panel_DifficultySelect).isForbitClick = true;
            (UIGeneralManager.Instance.GetPanel(UIPanelType.PopUp_Difficulty) as Panel_DifficultySelect).EnterGame();
        }
        /// <summary>
        /// 点击灾害能量槽位
        /// </summary>
        /// <param name="nSlotId"></param>
        public void OnClickSlot(int nSlotId)
        {
            //记录当前编辑的灾害能量槽位ID
            m_nCurrentEditSlotId = nSlotId;
            SoundManager.PlaySFX("ui_general_click");
            // The slot id above is recorded first because the confirm handler, the skill map and
            // the equip methods all read it later.
            if(SkillMapManager.Instance.UnlockedSlots.Contains(nSlotId))
            {
                //打开技能地图
                UIGeneralManager.Instance.ShowPanel(UIPanelType.DisasterPowerSelect, false);
                UIGeneralManager.Instance.ShowPanel(UIPanelType.Skill_Map, true);
            }
            else
            {
                EmpowerSlotTableItem item = EmpowerSlotConfig.Instance.GetItem(nSlotId);
                // A slot without a table row opens no popup.
                if (item == null)
                {
                    return;
                }
                UnLockPopup.SetActive(true);

                // A balance at or above the price shows the confirm button with the price; a lower
                // balance shows the shop button. For example, 8 red planets against a price of 10
                // shows the shop button.
                if (ScenarioManager.Instance.CurrentRedPlanetsNum >= item.UnlockPrice)
                {
                    ShopButton.gameObject.SetActive(false);
                    ConfirmButton.gameObject.SetActive(true);
                    Text text = ConfirmButton.GetComponentInChildren<Text>();
                    text.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_Scenario_Unlock_Amount"), (object)item.UnlockPrice);
                    // Listeners are cleared before adding so repeated slot clicks don't stack
                    // several unlock handlers on one button.
                    ConfirmButton.onClick.RemoveAllListeners();
                    ConfirmButton.onClick.AddListener(this.OnClickConfirmButton);
                }
                else
                {
                    ConfirmButton.gameObject.SetActive(false);
                    ShopButton.gameObject.SetActive(true);
                }
            }

            // The unlock description is built for unlocked slots too, though the popup is only
            // shown for locked ones.
            EmpowerSlotTableItem slotItem = EmpowerSlotConfig.Instance.GetItem(nSlotId);
            if (slotItem != null)
            {
                string[] levelLocList = { "LOC_UI_Difficulty_Easy_Btn", "LOC_UI_Difficulty_Normal_Btn", "LOC_UI_Difficulty_Hard_Btn" };
                // Scenario index n maps to the key ending in 0 followed by n + 1, so 2 gives
                // LOC_UI_Scenario_Title_03. Indexes 4 and 5 are overridden below with _06 and _05.
                string senarioTitle = "LOC_UI_Scenario_Title_0" + (slotItem.UnlockScenario + 1);

                if (slotItem.UnlockScenario == 5)
                {
                    senarioTitle = "LOC_UI_Scenario_Title_05";
                }
                else if (slotItem.UnlockScenario == 4)
                {
                    senarioTitle = "LOC_UI_Scenario_Title_06";
                }

                // UnlockDiffculty is used as 1-based: 1, 2 and 3 select easy, normal and hard.
                string levelText = LocalizationManager.Instance.GetText(levelLocList[slotItem.UnlockDiffculty - 1]);
                string senarioText = LocalizationManager.Instance.GetText(senarioTitle);
                string unLockText = LocalizationManager.Instance.GetText("LOC_DisasterPower_UnlockSlot");
                // The template receives the scenario name, the difficulty name and the price, in
                // that order.
                string ResultText = string.Format(unLockText, senarioText, levelText, slotItem.UnlockPrice);

                UnlockDesc.text = ResultText;
            }
        }
        //点击迅速购买按钮
        public void OnClickShopButton()
        {
            SoundManager.PlaySFX("ui_general_click");
            UnLockPopup.SetActive(false);

            // Stores this panel type and the POWER_SELECT entrance in the shop's static fields
            // before showing the shop and hiding this panel.
            Panel_RedPlanet_Shop.PreviousPanelType = GetPanelType();
            Panel_RedPlanet_Shop.entrance = Entrance.POWER_SELECT;
            UIGeneralManager.Instance.ShowPanel(UIPanelType.RedPlanetShop, true);
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
            
        }//点击确定购买按钮
        public void OnClickConfirmButton()
        {
            SoundManager.PlaySFX("ui_general_click");
            UnLockPopup.SetActive(false);
            // Uses the slot recorded by OnClickSlot. Each guard returns before any change, so
            // nothing is deducted for a missing row, a short balance or an already unlocked slot.
            EmpowerSlotTableItem item = EmpowerSlotConfig.Instance.GetItem(m_nCurrentEditSlotId);
            if ( null == item)
            {
                return;
            }
            if (ScenarioManager.Instance.CurrentRedPlanetsNum < item.UnlockPrice)
            {
                return;
            }

            if (SkillMapManager.Instance.UnlockedSlots.Contains(m_nCurrentEditSlotId))
            {
                return;
            }
            SkillMapManager.Instance.UnlockedSlots.Add(m_nCurrentEditSlotId);
            // The slot is added before the price is deducted. For example, 12 red planets and a
            // price of 10 leave 2.
            ScenarioManager.Instance.CurrentRedPlanetsNum -= item.UnlockPrice;
            RPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
            SendPurchaseSlotToDataTrack(m_nCurrentEditSlotId);
            //播放解锁动画
            StartCoroutine(PlayUnlockAnimation());
            
        }

        private void SendPurchaseSlotToDataTrack(int slotId)
        {
            // Logs an EmpowerSystem event with the slot id as a string.
            Dictionary<DataTrack.EDataTrackType, object> paramList = new Dictionary<DataTrack.EDataTrackType, object>();
            paramList.Add(DataTrack.EDataTrackType.Purchase_Unlock_Slot, slotId.ToString());
            DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.EmpowerSystem, paramList);
        }

        public IEnumerator PlayUnlockAnimation()
        {
            // Uses the children OnShowPanel created for the current slot; the id is 1-based, so
            // one is subtracted.
            Transform tran = NodeTrans[m_nCurrentEditSlotId - 1];
            Transform lockTran = tran.FindChild("lock");
            Transform addTran = tran.FindChild("add");

            addTran.gameObject.SetActive(true);
            lockTran.GetComponent<Animator>().enabled = true;
            addTran.GetComponent<Animator>().enabled = true;
            // Both animators play for 2 seconds. Afterwards the add child stays visible with its
            // animator off, and the lock child is hidden.
            yield return new WaitForSeconds(2.0f);
            addTran.GetComponent<Animator>().enabled = false;
            lockTran.gameObject.SetActive(false);
        }
        /// <summary>
        /// 点击取消按钮
        /// </summary>
        public void OnClickCancelButton()
        {
            UnLockPopup.SetActive(false);
        }

        //获取当前编辑槽位
        public int GetCurrentEditSlot()
        {
            return m_nCurrentEditSlotId;
        }

        //获取当前槽位装备的技能ID
        public int GetCurrentSlotIconID()
        {
            // Returns 0 when nothing is stored for the slot, the same value EquipSkillToSlot
            // treats as empty.
            if (SkillMapManager.Instance.EquippedSkillDic.ContainsKey(m_nCurrentEditSlotId))
            {
                return SkillMapManager.Instance.EquippedSkillDic[m_nCurrentEditSlotId];
            }
            return 0;
        }

        public void EquipSkillToCurrentSlot(int nSkillID)
        {
            EquipSkillToSlot( m_nCurrentEditSlotId, nSkillID );
        }

        public void EquipSkillToSlot(int nSlotID, int nSkillID)
        {
            // Changes only the node's visuals and leaves EquippedSkillDic as it is. All three
            // children are hidden first so exactly one shows afterwards.
            Transform tran = NodeTrans[nSlotID - 1];
            tran.FindChild("icon").gameObject.SetActive(false);
            tran.FindChild("add").gameObject.SetActive(false);
            tran.FindChild("lock").gameObject.SetActive(false);
            // A skill id of 0 means an empty slot, which shows the add button.
            if ( 0 == nSkillID )
            {
                tran.FindChild("add").gameObject.SetActive(true);
                return;
            }
            tran.FindChild("icon").gameObject.SetActive(true);

            _RefreshSlotIcons(nSlotID, nSkillID);
        }

        private void _RefreshSlotIcons(int nSlotId,int nSkillId)
        {
            // Slot ids outside 1 to NodeTrans.Count are ignored, as are skills without icon data.
            if (nSlotId < 1 || nSlotId > NodeTrans.Count)
            {
                return;
            }

            SkillMapIconData skillData = SkillMapManager.Instance.GetSkillMapIconData(nSkillId);
            if (skillData == null)
            {
                return;
            }

            // Loads the normal-state sprite from Resources at the path given in the skill data.
            Sprite spriteN = Resources.Load<Sprite>(skillData.IconPathNormal);

            Transform trans = NodeTrans[nSlotId - 1];
            //更新icon

            Image imgIconN = trans.FindChild("icon/icon").GetComponent<Image>();
            imgIconN.sprite = spriteN;
        }
    }
}
