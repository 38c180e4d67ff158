/*
 * Shows the outcome of an event as a description plus one icon per non-zero resource or item
 * change. Gains go into one grid and losses into the other. Icons are copies of IconSample.
 * Pressing Next can open the inventory in its drop layout when EventResultCounter asks for loot.
 * Hiding asks UIManager to destroy the panel.
 */
using Assets.Script.Plugin;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using System.Collections.Generic;
using Assets.Script.Plugin.StaticSync;
using UnityEngine;
using UnityEngine.UI;

public class Panel_EventResult : UIPanelBase
{
	public class Arg
	{

		public string Description;

		public Dictionary<ELogicResType, int> ResChange;

		public Dictionary<int, int> ItemChange;
	}

	public Sprite SpriteFuel;
	public Sprite SpriteHealth;
	public Sprite SpriteJeep;
	public Text Text_Description;
	public GameObject IconSample;
	public GridLayoutGroup Grid_Lost;
	public GridLayoutGroup Grid_Gain;


	public override UIPanelType GetPanelType()
	{
		return UIPanelType.EventResult;
	}

	public override UITimeType GetTimeType()
	{
		return UITimeType.StopGame;
	}

	public void Show(Arg arg)
	{
		Text_Description.text = arg.Description;

		// Each non-zero entry gets a fresh copy of IconSample, activated and labelled with the
		// signed change, such as -3.
		foreach (KeyValuePair<ELogicResType, int> resPair in arg.ResChange)
		{
			var resType = resPair.Key;
			var change = resPair.Value;
			if (change == 0)
			{
				continue;
			}

			GameObject resIcon = Instantiate(IconSample);
			resIcon.gameObject.SetActive(true);

			Image resImage = resIcon.GetComponentInChildren<Image>();
			Text resText = resIcon.GetComponentInChildren<Text>();

			// Types without a case here keep whatever sprite the sample icon has.
			switch (resType)
			{
				case ELogicResType.eStart:
					resImage.sprite = SpriteFuel;
					break;
				case ELogicResType.Health:
					resImage.sprite = SpriteHealth;
					break;
				case ELogicResType.Jeep:
					resImage.sprite = SpriteJeep;
					break;
			}

			resText.text = change.ToString();
			// A positive change goes to Grid_Gain, and a negative one to Grid_Lost. SetParent
			// keeps the world transform, so scale and position are reset for the grid to lay the
			// icon out.
			resIcon.transform.SetParent(change > 0 ? Grid_Gain.transform : Grid_Lost.transform);
			resIcon.transform.localScale = Vector3.one;
			resIcon.transform.localPosition = Vector3.zero;
		}

		foreach (KeyValuePair<int, int> itemPair in arg.ItemChange)
		{
			var itemId = itemPair.Key;
			var change = itemPair.Value;
			if (change == 0)
			{
				continue;
			}

			GameObject itemIcon = Instantiate(IconSample);
			itemIcon.gameObject.SetActive(true);
			Image itemImage = itemIcon.GetComponentInChildren<Image>();
			Text itemText = itemIcon.GetComponentInChildren<Text>();

			// The icon path comes from the item's static table row.
			ItemListTableStatic itemInfo = Singleton<StaticDataManager>.Instance.Get<ItemListTableStatic>(itemId);
			itemImage.sprite = Resources.Load<Sprite>(itemInfo.IconPath);

			// Item icons show only the picture. The amount is written but its text object is
			// hidden.
			itemText.gameObject.SetActive(false);
			itemText.text = change.ToString();
			itemIcon.transform.SetParent(change > 0 ? Grid_Gain.transform : Grid_Lost.transform);
			itemIcon.transform.localScale = Vector3.one;
			itemIcon.transform.localPosition = Vector3.zero;
		}
	}


	public void OnClickNext()
	{
		SoundManager.PlaySFX("ui_general_click");

		// The loot check happens before this panel hides. The counter is cleared once the
		// inventory opens, so the loot view appears once per pending result.
		if(Singleton<EventResultCounter>.Instance.NeedShowLootPanel)
		{
			UIManager.Instance.ShowPanel(UIPanelType.Inventory, true);
			Panel_Inventory inv = UIManager.Instance.GetPanel(UIPanelType.Inventory) as Panel_Inventory;
			inv.SetLayoutDrop(true);

			Singleton<EventResultCounter>.Instance.Clear();
		}
		UIManager.Instance.ShowPanel(GetPanelType(), false);
	}


	public override void OnShowPanel()
	{
	}

	public override void OnHidePanel()
	{
		// The panel is destroyed rather than kept.
		UIManager.Instance.DestroyPanel(GetPanelType());
	}


}
