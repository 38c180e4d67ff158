/*
 * Shows a two-option prompt and reports the player's choice through a callback. `Show` fills in
 * the description, the background sprite and the button labels. It can also tie option 1 to an
 * inventory item: the option is greyed and disabled when the player holds none of that item. Each
 * click plays a sound, invokes the stored callback with true for option 1 or false for option 2,
 * and then hides the panel. `Show` must run before either click, because the callback is only
 * assigned there.
 */
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
public class Panel_MakeChoice : UIPanelBase
{
	public class Arg
	{
		public string Description;
		public string BGPath;
		/// <summary>
		/// A value of 0 or less means option 1 has no item requirement and its icon is hidden.
		/// </summary>
		public int Option1DependItem;
		public string Option1ButtonText;
		public int Option2DependItem;
		public string Option2ButtonText;
		public Action<bool> OnMadeChoice;
	}

    public Material Mat_Grey;

	public Text Text_Description;
	public Image Image_Backgroud;
	public Image Image_Option1ItemIcon;
	public Button Button_Option1;
    public Text Text_Option1;
	public Button Button_Option2;
	public Text Text_Option2;

	private Action<bool> OnMadeChoice;

	public override UIPanelType GetPanelType()
	{
	    return UIPanelType.MakeChoice;
	}

	public override UITimeType GetTimeType()
	{
	    return UITimeType.StopGame;
	}

	public void Show(Arg arg)
	{
		Text_Description.text = arg.Description;
		Image_Backgroud.sprite = Resources.Load<Sprite>(arg.BGPath);
	    // The background is hidden when `Resources.Load` finds no sprite at `BGPath`.
	    Image_Backgroud.gameObject.SetActive(null != Image_Backgroud.sprite);
		Text_Option1.text = arg.Option1ButtonText;
        Text_Option2.text = arg.Option2ButtonText;

	    if (arg.Option1DependItem <= 0)
	    {
	        Image_Option1ItemIcon.gameObject.SetActive(false);
	        Image_Option1ItemIcon.material = null;
	        Button_Option1.image.material = null;
	        Button_Option1.interactable = true;
	    }
	    else
	    {
	        Image_Option1ItemIcon.gameObject.SetActive(true);
            ItemListTableStatic itemListTableStatic =
                StaticDataManager.Instance.Get<ItemListTableStatic>(arg.Option1DependItem);
	        Image_Option1ItemIcon.sprite = Resources.Load<Sprite>(itemListTableStatic.IconPath);
	        int itemCount = InventoryManager.Instance.GetItemCount(arg.Option1DependItem, ESlotType.inventory);
	        // Having none of the item in the inventory slot greys both the icon and the button and
	        // blocks the click. Any positive count restores them.
	        if (itemCount <= 0)
	        {
	            Image_Option1ItemIcon.material = Mat_Grey;
	            Button_Option1.image.material = Mat_Grey;
	            Button_Option1.interactable = false;
	        }
	        else
	        {
	            Image_Option1ItemIcon.material = null;
	            Button_Option1.image.material = null;
	            Button_Option1.interactable = true;
	        }
	    }
        
		// The callback is replaced on each `Show`, so only the latest caller is notified.
		OnMadeChoice = arg.OnMadeChoice;
	}


	public void OnClickOption1()
	{
	    SoundManager.PlaySFX("ui_general_click");
		// The callback runs before the panel is hidden, so it executes while the prompt is still
		// registered as shown.
		OnMadeChoice(true);
		UIManager.Instance.ShowPanel(UIPanelType.MakeChoice, false, false);
	}

	public void OnClickOption2()
	{
	    SoundManager.PlaySFX("ui_general_click");
		OnMadeChoice(false);
		UIManager.Instance.ShowPanel(UIPanelType.MakeChoice, false, false);
	}

	public override void OnShowPanel()
	{
	}


	public override void OnHidePanel()
	{
	}
}
}
