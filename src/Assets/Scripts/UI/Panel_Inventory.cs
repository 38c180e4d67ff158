/*
 * Drives an item grid panel with two modes: inventory only, or loot plus inventory. When the panel
 * is shown, Initialize builds the slot buttons once and then refills the icons from
 * InventoryManager on every show. Clicks go through OnClickSlot, a two-click state machine. The
 * first click on an occupied slot selects it, and a later click on an empty slot asks
 * InventoryManager to move the item there and redraws both slots. The selected slot id and type
 * are the shared state that Highlight, UpdateTexts, drop, consume and GrabAll all read. Setting
 * the id to -1 clears the selection.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Localization;
using Assets.Script.Manager;

using Assets.Script.UI;

public class Panel_Inventory : UIPanelBase
{
    public GameObject InventorySlots;
    public GameObject LootSlots;

    /// <summary>
    /// Paired with _currentSelectedSlotId. The pair is meaningful only while the id is not -1.
    /// </summary>
    private ESlotType _currentSelectedSlotType = ESlotType.None;
    /// <summary>
    /// Set only by SetLayoutDrop. It decides whether the consume button can appear and whether
    /// GrabAll does anything.
    /// </summary>
    private EPanelType _currentPanelType;
    public Text hintText;
    public Text txt_title;
    public Text txt_desc;
    public GameObject go_Text1;
    public GameObject go_Text2;

    public GameObject go_btn_drop;
    public GameObject go_btn_consume;
    public GameObject itemSlotPrefab;

    private int inventorySlotCount;
    private int lootSlotCount;
    /// <summary>
    /// Keeps the slot objects and their ItemSlot button bindings from being created again each time
    /// the panel is reopened.
    /// </summary>
    private bool isFirstTimeInit = true;

    public GameObject go_left_up;
    public GameObject go_left_down;

    public Text txt_panel_title;

    /// <summary>
    /// -1 means nothing is selected. Otherwise it is a child index within InventorySlots or
    /// LootSlots, depending on _currentSelectedSlotType.
    /// </summary>
    int _currentSelectedSlotId = -1;

    public override UIPanelType GetPanelType()
    {
        return UIPanelType.Inventory;
    }

    public override UITimeType GetTimeType()
    {
        return UITimeType.StopGame;
    }

    /// <summary>
    /// GetTimeType always returns StopGame here, so showing the panel pauses the game before the
    /// slots are refreshed.
    /// </summary>
    public override void OnShowPanel()
    {
        #region Update Time
        switch (this.GetTimeType())
        {
            case UITimeType.StopGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
                break;

            case UITimeType.StartGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
                break;

            case UITimeType.EndGame:
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                break;
        }
        #endregion
        Initialize();

        //Tutorial hint controll
        Panel_TutorialHint hintPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_TutorialHint) as Panel_TutorialHint;
        // While the tutorial hint panel is still visible, opening the inventory can unlock one
        // more tutorial layout, but only once per UnlockNext flag. It then advances the hint
        // through its own OnClick.
        if (hintPanel != null && hintPanel.isHideAnimPlayed == false)
        {
            if (hintPanel.UnlockNext == true)
            {
                WorldManager.Instance.maxTutorialLayout++;
                hintPanel.UnlockNext = false;
            }
            hintPanel.OnClick();
        }
    }

    public override void OnHidePanel()
    {
        // Any leftover loot is discarded on close. Resuming play waits until no other open panel
        // still needs time stopped.
        InventoryManager.Instance.CleanLoot();

        if (GetTimeType() == UITimeType.StopGame && !UIManager.Instance.NeedStopTime())
        {
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
        }
    }

    int CurrentSelectedSlotId
    {
        // Assigning -1 also resets the slot type to None. Any code that assigns an id and then a
        // type must keep that order, or the reset would be undone.
        set
        {
            _currentSelectedSlotId = value;
            if (_currentSelectedSlotId == -1)
            {
                CurrentSelectedSlotType = ESlotType.None;
            }
        }
        get
        {
            return _currentSelectedSlotId;
        }
    }

    ESlotType CurrentSelectedSlotType { get { return _currentSelectedSlotType; } set { _currentSelectedSlotType = value; } }

    /// <summary>
    /// Switches between inventory-only mode and loot mode. It swaps the hint text and title, shows
    /// or hides the upper left area, and moves the lower left area to y 85 (inventory) or y -93
    /// (loot).
    /// </summary>
    public void SetLayoutDrop(bool isLootPanel)
    {
        _currentPanelType = isLootPanel ? (EPanelType.loot): (EPanelType.inventory);

        if (isLootPanel == false)
        {
            //Name
            hintText.text = LocalizationManager.Instance.GetText("LOC_Scenario6_Inventory_Hint");
            //LeftUp - inspector
            go_left_up.gameObject.SetActive(false);
            //LeftDown
            go_left_down.transform.localPosition = new Vector2(go_left_down.transform.localPosition.x, 85f);
            //Title
            txt_panel_title.text = LocalizationManager.Instance.GetText(("LOC_UI_Inventory_Btn"));
        }
        else
        {
            //Name
            hintText.text = LocalizationManager.Instance.GetText("LOC_Scenario6_ItemDrop_Hint");
            //LeftUp - inspector
            go_left_up.gameObject.SetActive(true);
            //LeftDown
            go_left_down.transform.localPosition = new Vector2(go_left_down.transform.localPosition.x, -93f);
            //Title
            txt_panel_title.text = LocalizationManager.Instance.GetText(("LOC_UI_Explore_Btn"));
        }
    }

    void Initialize()
    {
        // The counts are re-read on every show, but slots are created only on the first call. The
        // fill loops below walk the actual child count instead of these values.
        inventorySlotCount = InventoryManager.Instance.InventorySlotCount;
        lootSlotCount = InventoryManager.Instance.LootSlotCount;

        // Each show starts with no selection, so UpdateTexts shows the default text block.
        CurrentSelectedSlotId = -1;

        if (isFirstTimeInit)
        {
            for (int i = 0; i < inventorySlotCount; i++)
            {
                // Slots are parented under their grid and reset to unit scale at the local origin.
                // This leaves placement to whatever layout the grid object has.
                GameObject go = Instantiate(itemSlotPrefab);
                go.transform.SetParent(InventorySlots.transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector2.zero;
            }
            for (int i = 0; i < lootSlotCount; i++)
            {
                GameObject go = Instantiate(itemSlotPrefab);
                go.transform.SetParent(LootSlots.transform);
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector2.zero;
            }
        }


        GameObject slot = null;

        //fill inventory slots
        for (int index = 0; index < InventorySlots.transform.childCount; index++)
        {
            slot = InventorySlots.transform.GetChild(index).gameObject;
            FillSlot(index, ESlotType.inventory);
            if (isFirstTimeInit)
            {
                // Binds each slot's Button to its index and type. Those two values are what
                // OnClickSlot later receives.
                ItemSlot inventorySlot = new ItemSlot();
                inventorySlot.slotId = index;
                inventorySlot.slotType = ESlotType.inventory;
                inventorySlot.button = slot.GetComponent<Button>();
                inventorySlot.Init();
            }
            // Clears any highlight left over from the previous time the panel was open.
            Highlight(index, ESlotType.inventory, false);
        }

        slot = null;
        //fill loot slots
        for (int index = 0; index < LootSlots.transform.childCount; index++)
        {
            slot = LootSlots.transform.GetChild(index).gameObject;
            FillSlot(index, ESlotType.loot);
            if (isFirstTimeInit)
            {
                ItemSlot lootSlot = new ItemSlot();
                lootSlot.slotId = index;
                lootSlot.slotType = ESlotType.loot;
                lootSlot.button = slot.GetComponent<Button>();
                lootSlot.Init();
            }
            Highlight(index, ESlotType.loot, false);
        }

        isFirstTimeInit = false;
        UpdateTexts();
    }

    /// <summary>
    /// Looks up the slot's child object and its item by type. A null item hides the Icon. Otherwise
    /// the sprite is loaded from the item's IconPath and shown.
    /// </summary>
    void FillSlot(int slotId, ESlotType slottype)
    {
        ItemListTableStatic item = null;
        GameObject slot = null;
        if (slottype == ESlotType.loot)
        {
            slot = LootSlots.transform.GetChild(slotId).gameObject;
        } 
        else
        {
            slot = InventorySlots.transform.GetChild(slotId).gameObject;
        }
        if (slottype == ESlotType.inventory)
        {
            item = InventoryManager.Instance.GetInventoryBySlotId(slotId);
        }
        else
        {
            item = InventoryManager.Instance.GetLootBySlotId(slotId);
        }

        if (item == null)
        {
            slot.transform.FindChild("Icon").gameObject.SetActive(false);
            return;
        }
        slot.transform.FindChild("Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>(item.IconPath);
        slot.transform.FindChild("Icon").gameObject.SetActive(true);
    }

    /// <summary>
    /// Two-click selection logic. Example: loot slot 2 holds an item and inventory slot 0 is empty.
    /// The first click on loot 2 highlights it, makes the empty inventory slots shine and selects
    /// (2, loot). A click on inventory 0 then unhighlights 2, highlights 0, stops the shine, calls
    /// SwitchItems(2, 0, loot_inventory), redraws both slots and moves the selection to (0,
    /// inventory).
    /// </summary>
    public void OnClickSlot(int slotId, ESlotType slotType)
    {
        ItemListTableStatic item = InventoryManager.Instance.GetCurrentSelectedItem(slotId, slotType);

        // The click sound plays only if the click can do something: the slot holds an item, or a
        // selection exists that could move into it.
        if (item != null || CurrentSelectedSlotId != -1)
            SoundManager.PlaySFX("ui_general_click");

        if (CurrentSelectedSlotId == -1) //none selected
        {
            if (slotType == ESlotType.loot)
            {
                if (item != null)
                {
                    Highlight(slotId, slotType, true);
                    ShineSlots(true);
                }
            }
            else
            {
                if (item != null)
                {
                    Highlight(slotId, slotType, true);
                }
            }
            CurrentSelectedSlotId = slotId;
            CurrentSelectedSlotType = slotType;
            // An empty slot clicked with nothing selected leaves no selection. Resetting the id
            // here also resets the type to None through the setter.
            if (item == null)
            {
                CurrentSelectedSlotId = -1;
            }
        }
        else
        {
            // A click on another occupied slot only moves the selection; no items are exchanged.
            // The shine is turned on if the new slot is loot and off otherwise.
            if (item != null)
            {
                ShineSlots(slotType == ESlotType.loot);
                Highlight(CurrentSelectedSlotId, CurrentSelectedSlotType, false);
                CurrentSelectedSlotId = slotId;
                CurrentSelectedSlotType = slotType;
                Highlight(CurrentSelectedSlotId, CurrentSelectedSlotType, true);
            }
            else
            {
                if (CurrentSelectedSlotType == ESlotType.loot)
                {
                    if (slotType == ESlotType.loot)
                    {
                        Highlight(CurrentSelectedSlotId, CurrentSelectedSlotType, false);
                        Highlight(slotId, slotType, true);
                        InventoryManager.Instance.SwitchItems(CurrentSelectedSlotId, slotId, ESwitchType.loot_loot);
                        FillSlot(CurrentSelectedSlotId, ESlotType.loot);
                        FillSlot(slotId, ESlotType.loot);
                    }
                    else
                    {
                        Highlight(CurrentSelectedSlotId, CurrentSelectedSlotType, false);
                        Highlight(slotId, slotType, true);
                        ShineSlots(false);
                        InventoryManager.Instance.SwitchItems(CurrentSelectedSlotId, slotId, ESwitchType.loot_inventory);
                        FillSlot(CurrentSelectedSlotId, ESlotType.loot);
                        FillSlot(slotId, ESlotType.inventory);
                    }
                    CurrentSelectedSlotId = slotId;
                    CurrentSelectedSlotType = slotType;

                }
                else
                {
                    if (slotType == ESlotType.loot)
                    {
                        Highlight(CurrentSelectedSlotId, CurrentSelectedSlotType, false);
                        Highlight(slotId, slotType, true);
                        // In the inventory-to-loot case the loot slot id is passed as the first
                        // argument, ahead of the selected inventory slot.
                        InventoryManager.Instance.SwitchItems(slotId, CurrentSelectedSlotId, ESwitchType.inventory_loot);
                        FillSlot(CurrentSelectedSlotId, ESlotType.inventory);
                        FillSlot(slotId, ESlotType.loot);
                        ShineSlots(true);
                    }
                    else
                    {
                        Highlight(CurrentSelectedSlotId, CurrentSelectedSlotType, false);
                        Highlight(slotId, slotType, true);
                        InventoryManager.Instance.SwitchItems(CurrentSelectedSlotId, slotId, ESwitchType.inventory_inventory);
                        FillSlot(CurrentSelectedSlotId, ESlotType.inventory);
                        FillSlot(slotId, ESlotType.inventory);
                    }
                    CurrentSelectedSlotId = slotId;
                    CurrentSelectedSlotType = slotType;
                }
            }
        }
        UpdateTexts();
    }

    /// <summary>
    /// Does nothing for -1, so callers can pass the current selection without checking it first.
    /// </summary>
    void Highlight(int slotId, ESlotType slotType, bool enable)
    {
        if (slotId == -1)
            return;
        GameObject slotsPanel = slotType == ESlotType.loot ? LootSlots : InventorySlots;

        slotsPanel.transform.GetChild(slotId).FindChild("Highlight").gameObject.SetActive(enable);
    }

    /// <summary>
    /// Shows the default text block when nothing is selected. Otherwise it shows the item's
    /// localized name and description. The selected slot is assumed to hold an item, because the
    /// selection only ever rests on a slot that held one or just received one.
    /// </summary>
    void UpdateTexts()
    {
        if (CurrentSelectedSlotId == -1)
        {
            go_Text1.gameObject.SetActive(true);
            go_Text2.gameObject.SetActive(false);
        }
        else
        {
            go_Text1.gameObject.SetActive(false);
            go_Text2.gameObject.SetActive(true);
            ItemListTableStatic item = InventoryManager.Instance.GetCurrentSelectedItem(CurrentSelectedSlotId, CurrentSelectedSlotType);
            txt_title.text = LocalizationManager.Instance.GetText(item.NameLoc);
            txt_desc.text = LocalizationManager.Instance.GetText(item.DescriptionLoc);
            // Consuming is offered only for items whose Type is 1, and only in inventory-only
            // mode.
            go_btn_consume.gameObject.SetActive(item.Type == 1 && _currentPanelType == EPanelType.inventory);
        }
    }

    public void OnClose()
    {
        SoundManager.PlaySFX("ui_close");
        UIManager.Instance.ShowPanel(GetPanelType(), false);
    }

    /// <summary>
    /// Asks for confirmation in the shared blue message box. Both buttons remove all listeners
    /// before closing, so repeated drops do not stack handlers.
    /// </summary>
    public void OnClickDrop()
    {
        SoundManager.PlaySFX("ui_general_click");
        Panel_PopUpMessageBoxBlue panel = UIManager.Instance.ShowPanel(UIPanelType.PopUp_MessageBoxBlue, true) as Panel_PopUpMessageBoxBlue;
        panel.Show(LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning")
            , LocalizationManager.Instance.GetText("LOC_Scenario6_DropItem_Confirmation")
            , LocalizationManager.Instance.GetText("LOC_Message_Box_General_OK")
            , LocalizationManager.Instance.GetText("LOC_Message_Box_General_Cancel"), 0, 0);

        panel.Button_Left.onClick.AddListener(() => {
            SoundManager.PlaySFX("ui_general_click");
            ShineSlots(false);
            // The selected id and type are read when OK is pressed, not when the drop was
            // requested.
            InventoryManager.Instance.RemoveItem(CurrentSelectedSlotId, CurrentSelectedSlotType);
            if (CurrentSelectedSlotType == ESlotType.loot)
            {
                LootSlots.transform.GetChild(CurrentSelectedSlotId).FindChild("Icon").gameObject.SetActive(false);
                Highlight(CurrentSelectedSlotId, ESlotType.loot, false);
            }
            else
            {
                InventorySlots.transform.GetChild(CurrentSelectedSlotId).FindChild("Icon").gameObject.SetActive(false);                
                Highlight(CurrentSelectedSlotId, ESlotType.inventory, false);
            }
            CurrentSelectedSlotId = -1;
            UpdateTexts();

            panel.Button_Left.onClick.RemoveAllListeners();
            panel.Button_Right.onClick.RemoveAllListeners();
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_MessageBoxBlue, false);
        });

        panel.Button_Right.onClick.AddListener(() => {
            SoundManager.PlaySFX("ui_general_click");
            panel.Button_Left.onClick.RemoveAllListeners();
            panel.Button_Right.onClick.RemoveAllListeners();
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_MessageBoxBlue, false);
        });
    }

    /// <summary>
    /// Treats the current selection as an inventory slot. It consumes the item, hides that slot's
    /// icon and highlight, and then clears the selection.
    /// </summary>
    public void OnClickConsume()
    {
        ShineSlots(false);
            InventoryManager.Instance.ConsumeInventory(CurrentSelectedSlotId);
            InventorySlots.transform.GetChild(CurrentSelectedSlotId).FindChild("Icon").gameObject.SetActive(false);
            Highlight(CurrentSelectedSlotId, ESlotType.inventory, false);
            CurrentSelectedSlotId = -1;
        UpdateTexts();
    }

    /// <summary>
    /// Clicking the background cancels the selection. The shine is stopped only when the selection
    /// was a loot slot, since only loot selection turns it on.
    /// </summary>
    public void OnClickBg()
    {
        Highlight(CurrentSelectedSlotId, CurrentSelectedSlotType, false);
        if (CurrentSelectedSlotType == ESlotType.loot)
        {
            ShineSlots(false);
        }
        CurrentSelectedSlotId = -1;
        UpdateTexts();
    }

    /// <summary>
    /// Does nothing in inventory-only mode apart from the click sound. In loot mode it clears the
    /// shine and highlight, lets InventoryManager move the loot, then redraws every slot of both
    /// grids before clearing the selection.
    /// </summary>
    public void GrabAll()
    {
        SoundManager.PlaySFX("ui_general_click");
        if (_currentPanelType == EPanelType.inventory) return;

        ShineSlots(false);

        if (CurrentSelectedSlotId != -1)
        {
            Highlight(CurrentSelectedSlotId, CurrentSelectedSlotType, false);
        }

        InventoryManager.Instance.GrabAll();
        for (int i = 0; i < lootSlotCount; i++)
        {
            FillSlot(i, ESlotType.loot);
        }
        for (int i = 0; i < inventorySlotCount; i++)
        {
            FillSlot(i, ESlotType.inventory);
        }

        CurrentSelectedSlotId = -1;
        UpdateTexts();
    }

    /// <summary>
    /// Sets the Animator's Shine flag only on inventory slots that are currently empty, marking
    /// where loot can be placed. Occupied slots keep whatever state they already had.
    /// </summary>
    private void ShineSlots(bool on)
    {
        GameObject item = null;
        ItemListTableStatic itemdata = null;
        for (int i = 0; i < inventorySlotCount; i++)
        {
            itemdata = InventoryManager.Instance.GetInventoryBySlotId(i);
            item = InventorySlots.transform.GetChild(i).transform.FindChild("Shine").gameObject;
            if (itemdata == null)
            {
                item.GetComponent<Animator>().SetBool("Shine", on);
            }
        }
    }
}
