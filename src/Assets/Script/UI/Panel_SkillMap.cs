/*
 * Drives the skill map screen: on each opening it builds icon and line lookups from the
 * SkillMapLayout children, then lets the player select an icon, buy it, buy every skill at once,
 * or equip and unequip it in the slot being edited on the DisasterPowerSelect panel. All actions
 * share selectIconID, and after each change _OnUpdateIconStatus sets each icon's look and, for the
 * selected icon, fills the bottom block and picks its button. Purchase and equip state live in
 * SkillMapManager; the panel changes it and mirrors it. Skills 72 and 73 need 71 equipped and are
 * unequipped when 71 leaves its slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.Script.Utilities;
using Assets.Script.Localization;
using DataTrack;
using Assets.Script.SaveLoad;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Manager.General;

namespace Assets.Script.UI
{
    #region Panel_SkillMap : UIPanelBase
    public class Panel_SkillMap : UIPanelBase
    {
        /// <summary>
        /// Skill IDs with a dependency rule: 72 and 73 can be equipped only while 71 is equipped in
        /// a slot other than the one being edited, and both are stripped from every slot whenever
        /// 71 is removed or replaced.
        /// </summary>
        private const int SKILL_DOOM_CORE  = 71;
        private const int SKILL_DOOM_SCALE = 72;
        private const int SKILL_DOOM_GLASS = 73;

        public Material        Mat_Grey;
        public Text            tipText;
        public GameObject      bottomBlock;
        public Image           bottom_icon;
        public Text            bottom_title;
        public Text            bottom_description;
        public Text            bottom_warning;
        public Text            bottom_hint_equipped;
        public Text            bottom_hint_unlockPrev;
        public Text            invest_cost;
        public Text            currency;
        public GameObject      selectVFX;
        public GameObject      btn_invest;
        public GameObject      btn_equip;
        public GameObject      btn_dequip;
        /// <summary>
        /// One effect per equip slot, indexed by slot ID minus one; each is moved onto the icon of
        /// the skill equipped in that slot.
        /// </summary>
        public List<GameObject>equipVFXList;
        /// <summary>
        /// Shown when a purchase cannot be afforded; its message is set in PowerNotEnough before it
        /// opens.
        /// </summary>
        public GameObject popup_shop;
        public Button Btn_UnLockAll;
        public Text Text_CostAll;



        /// <summary>
        /// Line ID to line component, filled by _InitLines; on a repeated line ID the first line is
        /// kept.
        /// </summary>
        Dictionary<int, SkillMapLine>       lineDictionary;
        /// <summary>
        /// Icon ID to the IDs of every line touching that icon, used to re-highlight neighbouring
        /// lines after a purchase.
        /// </summary>
        Dictionary<int, List<int>>          iconLineDictioanry;
        /// <summary>
        /// Icon ID to icon component, rebuilt by _InitIcons on each opening.
        /// </summary>
        Dictionary<int, SkillMapIcon>       iconDictionary;
        /// <summary>
        /// ID of the selected icon; 0 means nothing is selected, which is how OnClickIcon knows to
        /// reveal the bottom block.
        /// </summary>
        int                                 selectIconID;
        Transform                           layoutTrans;
        /// <summary>
        /// Reset to true on each opening; OnEquipt clears it so OnBack does not play the cancel
        /// sound right after the equip sound.
        /// </summary>
        private bool needPlaySFX = true;
        public Text PowerNotEnough;


        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Skill_Map;
        }
        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        public override void OnShowPanel()
        {
            // The layout transform must be found first because _InitIcons and _InitLines look up
            // their children under it; icons come before _InitOtherComponents, which reads
            // iconDictionary to place the selection and equip effects.
            layoutTrans = transform.FindChild("SkillMapLayout");
            _InitIcons();
            _InitLines();
            _InitOtherComponents();
            needPlaySFX = true;
            _RefreshUnlockAllButtonStatus();
            // The bulk price is shown as the raw config string, the same value OnClickInvestAll
            // parses.
            Text_CostAll.text = Singleton<GlobalValueConfig>.Instance.GetValue("SkillTreeAllPrice");
        }
        public override void OnHidePanel()
        {

        }

        /// <summary>
        /// Takes the clicked object from the pointer raycast and ignores anything without a
        /// SkillMapIcon as well as a repeat click on the selected icon.
        /// </summary>
        public void OnClickIcon(PointerEventData data)
        {
            SoundManager.PlaySFX("ui_ingame_skill");
            GameObject o    = data.pointerCurrentRaycast.gameObject;
            SkillMapIcon icon =o.GetComponent<SkillMapIcon>();
            if (icon != null)
            {
                int id      = icon.ID;
                if (selectIconID != id)
                {
                    // Moving from no selection to a first selection swaps the hint text for the
                    // detail block and shows the selection effect.
                    if(selectIconID == 0)
                    {
                        bottomBlock.SetActive(true);
                        tipText.gameObject.SetActive(false);
                        selectVFX.SetActive(true);
                    }

                    selectIconID = id;
                    selectVFX.transform.position = iconDictionary[selectIconID].transform.position;

                    // Only the newly selected icon is re-evaluated; its status branch fills the
                    // title, description and buttons because its ID now equals selectIconID.
                    _OnUpdateIconStatus(id);


                    Debug.Log("[DisasterPower]: click on icon " + selectIconID);
                }
            }
        }
        /// <summary>
        /// Puts the selected skill into the slot being edited on DisasterPowerSelect, replacing
        /// whatever skill that slot held, then returns to that panel. An already equipped skill
        /// makes it return at once and the map stays open.
        /// </summary>
        public void OnEquipt()
        {
            if(selectIconID > 0)
            {
                if (SkillMapManager.Instance.IsSkillEquipped(selectIconID))
                    return;


                SoundManager.PlaySFX("ui_tab");
                Panel_DisasterPowerSelect panel = UIGeneralManager.Instance.GetPanel(UIPanelType.DisasterPowerSelect) as Panel_DisasterPowerSelect;
                if(panel != null)
                {
                    // The skill the slot held before, unloaded first so the slot is free for the
                    // new one; e.g. replacing 71 in slot 2 with 40 unloads 71 there and then
                    // triggers the cleanup below.
                    int iconID              = panel.GetCurrentSlotIconID();
                    SkillMapManager.Instance.OnUnloadSkill(panel.GetCurrentEditSlot(), iconID);
                    SkillMapManager.Instance.OnEquippedSkill(panel.GetCurrentEditSlot(), selectIconID);
                    panel.EquipSkillToCurrentSlot(selectIconID);

                    if (iconID == SKILL_DOOM_CORE)
                    {
                        // Iterates a copy because the unloads inside the loop may change
                        // EquippedSkillDic while it is being enumerated.
                        Dictionary<int, int> temp = new Dictionary<int, int>(SkillMapManager.Instance.EquippedSkillDic);
                        foreach (KeyValuePair<int, int> pair in temp)
                        {
                            int slotID = pair.Key;
                            int skillID = pair.Value;

                            if (skillID == SKILL_DOOM_SCALE || skillID == SKILL_DOOM_GLASS)
                            {
                                SkillMapManager.Instance.OnUnloadSkill(slotID, skillID);
                                // Skill ID 0 marks the slot as empty on the select panel.
                                panel.EquipSkillToSlot(slotID, 0);
                                _OnUpdateIconStatus(skillID);
                                _DisplayEquipAnimation(slotID, skillID, false);
                            }
                        }
                    }

                    _OnUpdateIconStatus(selectIconID);
                    _DisplayEquipAnimation(panel.GetCurrentEditSlot(), selectIconID, true);
                }
            }

            // Reached also when nothing is selected, so the panel closes without the cancel sound
            // in that case too.
            needPlaySFX = false;
            OnBack();
        }
        /// <summary>
        /// Removes the selected skill from whichever slot holds it and, if it is 71, also removes
        /// 72 and 73 from all slots; the panel stays open and the selected icon is refreshed last.
        /// </summary>
        public void OnDequip()
        {
            if(selectIconID > 0)
            {
                Panel_DisasterPowerSelect panel = UIGeneralManager.Instance.GetPanel(UIPanelType.DisasterPowerSelect) as Panel_DisasterPowerSelect;
                if(panel != null)
                {
                    // Scans the live dictionary and breaks right after the unload, so enumeration
                    // stops once the dictionary may have changed.
                    foreach(KeyValuePair<int, int> pair in SkillMapManager.Instance.EquippedSkillDic)
                    {
                        int slotID =  pair.Key;
                        int skillID = pair.Value;
                        
                        if(selectIconID == skillID)
                        {
                            SoundManager.PlaySFX("ui_tab");
                            SkillMapManager.Instance.OnUnloadSkill(slotID, selectIconID);
                            panel.EquipSkillToSlot(slotID, 0);
                            _DisplayEquipAnimation(slotID, selectIconID, false);
                            break;
                        }
                    }

                    if(selectIconID == SKILL_DOOM_CORE)
                    {
                        // Same cleanup as in OnEquipt, run on a copy; entries already holding 0
                        // are skipped.
                        Dictionary<int, int> temp = new Dictionary<int, int>(SkillMapManager.Instance.EquippedSkillDic);
                        foreach (KeyValuePair<int, int> pair in temp)
                        {
                            int slotID = pair.Key;
                            int skillID = pair.Value;
                            if (skillID == 0)
                                continue;

                            if (skillID == SKILL_DOOM_SCALE || skillID == SKILL_DOOM_GLASS)
                            {
                                SkillMapManager.Instance.OnUnloadSkill(slotID, skillID);
                                panel.EquipSkillToSlot(slotID, 0);
                                _OnUpdateIconStatus(skillID);
                                _DisplayEquipAnimation(slotID, skillID, false);
                            }
                        }
                    }
                }

                _OnUpdateIconStatus(selectIconID);
            }
        }
        /// <summary>
        /// Buys the selected skill when SkillMapManager reports enough currency; otherwise it shows
        /// the shop popup. Either way every icon, the currency and the lines next to the selected
        /// icon are refreshed.
        /// </summary>
        public void OnInvest()
        {
            if (selectIconID > 0)
            {
                if(SkillMapManager.Instance.IsSkillHotEarthEnough(selectIconID))
                {
                    SoundManager.PlaySFX("ui_ingame_learn");
                    SkillMapManager.Instance.OnPurchaseSkill(selectIconID);
                }
                else
                {
                    SoundManager.PlaySFX("ui_click_cancel");
                    PowerNotEnough.text = LocalizationManager.Instance.GetText("LOC_DisasterPower_NotEnoughMoney");
                    OnShowShopPopup();
                }
                _RefreshAllIconStatus();
                currency.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();

                List<int> ids = iconLineDictioanry[selectIconID];
                for (int i = 0; i < ids.Count; i++)
                {
                    int icon1 = lineDictionary[ids[i]].iconID_1;
                    int icon2 = lineDictionary[ids[i]].iconID_2;
                    int line  = lineDictionary[ids[i]].lineID;
                    int nextIconID = icon1 == selectIconID ? icon2 : icon1;
                    if (SkillMapManager.Instance.IsSkillPurchased(nextIconID))
                    {
                        _RefreshLineStatus(line, true);
                    }
                }
                _RefreshUnlockAllButtonStatus();
            }

            // The event is logged after the selection check, so it is sent on every call with
            // whatever ID is selected.
            Dictionary<EDataTrackType, object> datas = new Dictionary<EDataTrackType, object>();
            datas.Add(EDataTrackType.Ability_Purchase, selectIconID);
            DataTrackManager.Instance.SetEventLog(EDataTrackType.EmpowerSystem, datas);
        }

        /// <summary>
        /// Buys every skill for one price read from the SkillTreeAllPrice config value; int.Parse
        /// throws if that value is not a whole number.
        /// </summary>
        public void OnClickInvestAll()
        {
            string price    = Singleton<GlobalValueConfig>.Instance.GetValue("SkillTreeAllPrice");
            int nPrice      =int.Parse( price);
            // Too little currency opens the shop popup and stops before any confirmation appears.
            if (nPrice > ScenarioManager.Instance.CurrentRedPlanetsNum)
            {
                SoundManager.PlaySFX("ui_click_cancel");
                PowerNotEnough.text = LocalizationManager.Instance.GetText("LOC_IAP_Unlock_DisasterPower_NotEnoughMoney");
                OnShowShopPopup();
                return;
            }
            string strMsg = string.Format(LocalizationManager.Instance.GetText("LOC_IAP_Unlock_DisasterPower"), nPrice);
            // Nothing is charged until the player confirms; any other button leaves state
            // untouched.
            UIGeneralManager.MessageBox(EMBType.WARNING, strMsg, EMBButton.DEFAULT).onButtonClick = (mb, btn) =>
            {
                if (EMBButton.OK == btn)
                {
                    ScenarioManager.Instance.CurrentRedPlanetsNum -= nPrice;
                    SoundManager.PlaySFX("ui_ingame_learn");
                    foreach (KeyValuePair<int, SkillMapIconData> data in SkillMapManager.Instance.SkillMapIconDic)
                    {
                        int iconId = data.Key;
                        // Every skill in SkillMapIconDic is activated through ForceActiveSkill
                        // instead of OnPurchaseSkill; the only charge this method makes is the
                        // single price above.
                        SkillMapManager.Instance.ForceActiveSkill(iconId);
                        // Uses iconLineDictioanry directly, so every skill in SkillMapIconDic must
                        // have at least one line in the layout or the lookup throws
                        // KeyNotFoundException.
                        List<int> lines = iconLineDictioanry[iconId];
                        for (int j = 0; j < lines.Count; ++j)
                        {
                            int icon1 = lineDictionary[lines[j]].iconID_1;
                            int icon2 = lineDictionary[lines[j]].iconID_2;
                            int line = lineDictionary[lines[j]].lineID;
                            int nextIconID = icon1 == selectIconID ? icon2 : icon1;
                            if (SkillMapManager.Instance.IsSkillPurchased(nextIconID))
                            {
                                _RefreshLineStatus(line, true);
                            }
                        }
                    }
                    
                    // The save is forced right after the bulk change, before the UI is refreshed.
                    Singleton<SaveLoadManager>.Instance.Save(true);
                    currency.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
                    _RefreshAllIconStatus();
                    _RefreshUnlockAllButtonStatus();


                    Dictionary<EDataTrackType, object> datas = new Dictionary<EDataTrackType, object>();
                    datas.Add(EDataTrackType.Ability_UnLockAll, selectIconID);
                    DataTrackManager.Instance.SetEventLog(EDataTrackType.EmpowerSystem, datas);
                }
            };
        }

        /// <summary>
        /// Hides this panel and reopens DisasterPowerSelect; the cancel sound plays unless
        /// needPlaySFX was cleared.
        /// </summary>
        public void OnBack()
        {
            if(needPlaySFX)
            {
                SoundManager.PlaySFX("ui_click_cancel");
            }
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
            UIGeneralManager.Instance.ShowPanel(UIPanelType.DisasterPowerSelect, true);
        }

        /// <summary>
        /// Records this panel and the ability entrance on Panel_RedPlanet_Shop before opening the
        /// shop, so the shop is given the panel and entrance it was opened from.
        /// </summary>
        public void OnClickShopButton()
        {
            SoundManager.PlaySFX("ui_general_click");
            OnHideShopPopup();
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
            Panel_RedPlanet_Shop.PreviousPanelType = GetPanelType();
            Panel_RedPlanet_Shop.entrance = Entrance.ABILITY_SELECT;
            UIGeneralManager.Instance.ShowPanel(UIPanelType.RedPlanetShop, true);
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }
        public void OnShowShopPopup()
        {
            SoundManager.PlaySFX("ui_general_click");
            popup_shop.SetActive(true);
        }
        public void OnHideShopPopup()
        {
            SoundManager.PlaySFX("ui_general_click");
            popup_shop.SetActive(false);
        }
        #region private functions
        /// <summary>
        /// Sets an icon's look from SkillMapManager state and, when id is the selected icon, also
        /// rebuilds the bottom block: all buttons and hints are hidden first, then the matching one
        /// is turned on. Order of checks: equipped, then purchased, then purchasable and
        /// affordable, then purchasable only, else disabled.
        /// </summary>
        private void _OnUpdateIconStatus(int id)
        {
            if (id == selectIconID)
            {
                btn_invest.SetActive(false);
                btn_equip.SetActive(false);
                btn_dequip.SetActive(false);
                
                bottom_warning.gameObject.SetActive(false);
                bottom_hint_equipped.gameObject.SetActive(false);
                bottom_hint_unlockPrev.gameObject.SetActive(false);

                SkillMapIconData iconData = SkillMapManager.Instance.GetSkillMapIconData(id);
                bottom_title.text = LocalizationManager.Instance.GetText(iconData.LocName);
                bottom_description.text = LocalizationManager.Instance.GetText(iconData.LocExplain);
            }

            if(!SkillMapManager.Instance.IsSkillEquipped(id)){
                if(SkillMapManager.Instance.IsSkillPurchased(id))
                {
                    if(id == selectIconID)
                    {
                        btn_equip.SetActive(true);


                        // For 72 and 73 the equip button is enabled only if 71 is equipped in a
                        // slot other than the one being edited, since equipping here would replace
                        // 71; otherwise the warning is shown. E.g. 71 in slot 1 while editing slot
                        // 2 allows it, editing slot 1 does not.
                        if (id == SKILL_DOOM_SCALE || id == SKILL_DOOM_GLASS)
                        {
                            Panel_DisasterPowerSelect panel = UIGeneralManager.Instance.GetPanel(UIPanelType.DisasterPowerSelect) as Panel_DisasterPowerSelect;
                            int currentSlot = panel.GetCurrentEditSlot();
                            if (SkillMapManager.Instance.IsSkillEquipped(SKILL_DOOM_CORE))
                            {
                                // A current slot missing from the dictionary counts as not holding
                                // 71.
                                if (!SkillMapManager.Instance.EquippedSkillDic.ContainsKey(currentSlot) || SkillMapManager.Instance.EquippedSkillDic[currentSlot] != SKILL_DOOM_CORE)
                                {
                                    btn_equip.GetComponent<Button>().interactable = true;
                                }
                                else
                                {
                                    btn_equip.GetComponent<Button>().interactable = false;
                                    bottom_warning.gameObject.SetActive(true);
                                }
                            }
                            else
                            {
                                btn_equip.GetComponent<Button>().interactable = false;
                                bottom_warning.gameObject.SetActive(true);
                            }
                        }
                        else
                        {
                            btn_equip.GetComponent<Button>().interactable = true;
                        }
                    }
                    iconDictionary[id].SetSkillStatus(ESkillIconStatus.NORMAL);
                } else if (SkillMapManager.Instance.IsSkillPurchasible(id) && SkillMapManager.Instance.IsSkillHotEarthEnough(id))
                {
                    // Purchasable and affordable: the cost is shown as plain text.
                    if(id == selectIconID)
                    {
                        btn_invest.SetActive(true);
                        btn_invest.GetComponent<Button>().interactable = true;
                        invest_cost.text = SkillMapManager.Instance.GetSkillMapIconData(id).Cost.ToString();
                    }
                    iconDictionary[id].SetSkillStatus(ESkillIconStatus.AVAILABLE);
                }else if (SkillMapManager.Instance.IsSkillPurchasible(id))
                {
                    // Purchasable but not affordable: the invest button stays clickable so
                    // OnInvest can open the shop popup, and the cost is wrapped in a rich-text
                    // color tag.
                    if(id == selectIconID)
                    {
                        btn_invest.SetActive(true);
                        btn_invest.GetComponent<Button>().interactable = true;
                        invest_cost.text = "<color=\"#ff0000ff\">" +SkillMapManager.Instance.GetSkillMapIconData(id).Cost.ToString() + "</color>";
                    }

                    iconDictionary[id].SetSkillStatus(ESkillIconStatus.AVAILABLE);
                }
                else
                {
                    // Neither purchased nor purchasable: the icon is disabled and, if selected,
                    // bottom_hint_unlockPrev is shown.
                    if (id == selectIconID)
                    {
                        bottom_hint_unlockPrev.gameObject.SetActive(true);
                    }
                    iconDictionary[id].SetSkillStatus(ESkillIconStatus.DISABLED);
                }
            }
            else
            {
                // Equipped: dequip is offered only when the skill sits in the slot being edited;
                // equipped in another slot, only the equipped hint appears. Without the select
                // panel the icon's status is left unchanged.
                Panel_DisasterPowerSelect panel = UIGeneralManager.Instance.GetPanel(UIPanelType.DisasterPowerSelect) as Panel_DisasterPowerSelect;
                if (panel != null)
                {
                    if (id == selectIconID)
                    {
                        if (panel.GetCurrentSlotIconID() != selectIconID)
                        {
                            bottom_hint_equipped.gameObject.SetActive(true);
                        }
                        else
                        {
                            btn_dequip.SetActive(true);
                        }
                    }
                    iconDictionary[id].SetSkillStatus(ESkillIconStatus.NORMAL);
                }
            }

            if (id == selectIconID)
            {
                Sprite sprite = iconDictionary[id].GetActiveSprite();
                // The bottom icon gets its own copy of the sprite made with Object.Instantiate.
                bottom_icon.sprite = Object.Instantiate(sprite);
            }
        }

        /// <summary>
        /// Slot IDs are 1-based: slot 1 uses equipVFXList[0]; the effect is toggled and then placed
        /// at the skill icon's local position, even when hidden.
        /// </summary>
        private void _DisplayEquipAnimation(int slotID, int skillID, bool isShow)
        {
            equipVFXList[slotID-1].SetActive(isShow);
            equipVFXList[slotID-1].transform.localPosition = iconDictionary[skillID].transform.localPosition;
        }

        /// <summary>
        /// Re-evaluates every icon on the map, including the selected one, which also refreshes the
        /// bottom block.
        /// </summary>
        private void _RefreshAllIconStatus()
        {
            foreach(KeyValuePair<int,SkillMapIcon>pair in iconDictionary)
            {
                _OnUpdateIconStatus(pair.Key);
            }
        }

        /// <summary>
        /// When SkillMapManager reports all skills active, the bulk-unlock button becomes
        /// non-interactable and its texts and images get a translucent grey tint and the grey
        /// material; otherwise they go back to white with no material.
        /// </summary>
        private void _RefreshUnlockAllButtonStatus()
        {
            bool isActived = SkillMapManager.Instance.IsAllActived;
            Btn_UnLockAll.interactable = !isActived;

            Text[] childrenText = Btn_UnLockAll.GetComponentsInChildren<Text>();
            Image[] childrenImg = Btn_UnLockAll.GetComponentsInChildren<Image>();

            foreach (Text txt in childrenText)
            {
                txt.color = isActived?(new Color(0.78f, 0.78f, 0.78f, 0.5f)):Color.white;
            }

            foreach (Image img in childrenImg)
            {
                img.color = isActived ? (new Color(0.78f, 0.78f, 0.78f, 0.5f)) : Color.white;
            }

            Btn_UnLockAll.image.material = isActived?Mat_Grey:null;
        }
        private void _InitIcons()
        {
            // Rebuilt on each opening; Dictionary.Add throws if two icon children share an ID.
            iconDictionary      = new Dictionary<int, SkillMapIcon>();
            Transform iconsTrans= layoutTrans.FindChild("Icons");
            int count           = iconsTrans.childCount;
            for (int i = 0; i < count; ++i)
            {
                Transform child                     = iconsTrans.GetChild(i);
                InputListener listener              = child.GetComponent<InputListener>();
                // Each icon's InputListener routes pointer clicks to OnClickIcon.
                listener.onPointerClick             += OnClickIcon;

                SkillMapIcon icon                   = child.GetComponent<SkillMapIcon>();
                iconDictionary.Add(icon.ID, icon);
                // Evaluated right after registration because _OnUpdateIconStatus reads
                // iconDictionary[id].
                _OnUpdateIconStatus(icon.ID);
            }
        }
        private void _InitLines()
        {
            lineDictionary      = new Dictionary<int, SkillMapLine>();
            iconLineDictioanry  =new Dictionary<int, List<int>>();
            Transform linesTrans= layoutTrans.FindChild("Lines");
            int count           = linesTrans.childCount;
            for (int i = 0; i < count; ++i)
            {
                Transform child                 = linesTrans.GetChild(i);
                SkillMapLine line               = child.GetComponent<SkillMapLine>();
                int icon1                       = line.iconID_1;
                int icon2                       = line.iconID_2;
                int id                          = line.lineID;
                if (!lineDictionary.ContainsKey(id))
                {
                    lineDictionary.Add(id, line);
                }

                if(!iconLineDictioanry.ContainsKey(icon1))
                {
                    iconLineDictioanry.Add(icon1, new List<int>());
                }
                
                if(!iconLineDictioanry[icon1].Contains(id))
                {
                    iconLineDictioanry[icon1].Add(id);
                }

                if (!iconLineDictioanry.ContainsKey(icon2))
                {
                    iconLineDictioanry.Add(icon2, new List<int>());
                }

                if (!iconLineDictioanry[icon2].Contains(id))
                {
                    iconLineDictioanry[icon2].Add(id);
                }

                if (SkillMapManager.Instance.IsSkillPurchased(icon1)&&SkillMapManager.Instance.IsSkillPurchased(icon2))
                {
                    _RefreshLineStatus(id, true);
                }
                else
                {
                    _RefreshLineStatus(id, false);
                }
            }
        }

        /// <summary>
        /// Keeps the line's RGB and changes only alpha: 1.0 when highlighted, 0.3 when dimmed.
        /// </summary>
        private void _RefreshLineStatus(int lineID,bool isHighlight)
        {
            Color c = lineDictionary[lineID].image.color;
            if (isHighlight)
            {
                lineDictionary[lineID].image.color = new Color(c.r, c.g, c.b, 1.0f);
            }
            else
            {
                lineDictionary[lineID].image.color = new Color(c.r, c.g, c.b, 0.3f);
            }
        }
        private void _InitOtherComponents()
        {
            // Preselects the skill in the slot being edited on DisasterPowerSelect; 0 means the
            // slot is empty, so the hint text shows and the detail block and selection effect are
            // hidden.
            Panel_DisasterPowerSelect panel = UIGeneralManager.Instance.GetPanel(UIPanelType.DisasterPowerSelect) as Panel_DisasterPowerSelect;
            if(panel != null)
            {
                selectIconID = panel.GetCurrentSlotIconID();
                if(selectIconID > 0)
                {
                    tipText.gameObject.SetActive(false);
                    bottomBlock.SetActive(true);
                    selectVFX.SetActive(true);
                    selectVFX.transform.position = iconDictionary[selectIconID].transform.position;
                    
                    _OnUpdateIconStatus(selectIconID);
                    
                }
                else
                {
                    tipText.gameObject.SetActive(true);
                    bottomBlock.SetActive(false);
                    selectVFX.SetActive(false);
                }

            }
            currency.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();

            // All equip effects are hidden first, then one is shown for each slot whose skill ID
            // is above 0.
            for (int i = 0; i < equipVFXList.Count; ++i)
            {
                GameObject o = equipVFXList[i];
                o.SetActive(false);
            }

            foreach(KeyValuePair<int,int>pair in SkillMapManager.Instance.EquippedSkillDic)
            {
                int slotID  = pair.Key;
                int skillID = pair.Value;
                if(skillID > 0)
                    _DisplayEquipAnimation(slotID, skillID, true);
            }
        }
        #endregion
    }
    #endregion
}
