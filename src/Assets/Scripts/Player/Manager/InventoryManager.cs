/*
 * Keeps two fixed-size slot areas, inventory and loot, as dictionaries from slot index to a row of
 * the static item table, with null marking an empty slot. Items enter by id into the lowest free
 * slots, move by swapping between slots, and leave by deletion, removal or consumption. Adding to
 * the inventory, removing from it and swapping between the two areas rebuild ReduceModifier, the
 * per-resource cost multipliers derived from inventory item effects. Consuming an item sends its
 * restore value to LogicResManager as a resource delta. Initialize must run first to size both
 * areas from the global table, and the save hooks store slots as item ids.
 */
using System.Collections.Generic;
using UnityEngine;
using LumenWorks.Framework.IO.Csv;
using Assets.Script.Plugin;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Utilities;
using Assets.Script.SaveLoad;
using System;

public class InventoryManager : MonoBehaviour {
	static private InventoryManager _instance;
	/// <summary>
	/// Set by Initialize from the global table; valid slot ids run from 0 to this count minus one.
	/// </summary>
	public int InventorySlotCount;
	public int LootSlotCount;
	/// <summary>
	/// Initialize adds a key for every slot id up front; a null value marks an empty slot rather
	/// than a missing key.
	/// </summary>
	private Dictionary<int, ItemListTableStatic> inventoryDicBySlotId;
	private Dictionary<int, ItemListTableStatic> lootDicBySlotId;

	//modifier * 100%
	public Dictionary<ELogicResType, float> ReduceModifier;

	static public InventoryManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		if (_instance != null ) {
			Destroy(this);
		} else {
			_instance = this;
		}
	}

	void Destroy () 
	{ 
		_instance = null; 
	}

	public delegate void OnInventoryNotEmpty();

	/// <summary>
	/// Called at the end of SwitchItems and GrabAll when at least one inventory slot is filled.
	/// </summary>
	public OnInventoryNotEmpty OnInventoryNEmpty { get; set; }

	public bool IsFirstTimeNotEmpty { get; set; }



	public void Initialize()
	{
		IsFirstTimeNotEmpty = true;
		InventorySlotCount = StaticDataManager.Instance.Get<GlobalTableStatic>(0).InventoryCount;
		LootSlotCount = StaticDataManager.Instance.Get<GlobalTableStatic>(0).LootCount;
		inventoryDicBySlotId = new Dictionary<int, ItemListTableStatic>();
		lootDicBySlotId = new Dictionary<int, ItemListTableStatic>();
		ReduceModifier = new Dictionary<ELogicResType, float>();

		// Every slot starts empty but present, so the loops below can index 0 to count minus one
		// without ContainsKey.
		for (int i = 0; i < InventorySlotCount; i++) {
			inventoryDicBySlotId.Add(i, null);
		}

		for (int i = 0; i < LootSlotCount; i++) {
			lootDicBySlotId.Add(i, null);
		}

		// A multiplier of 1 means no cost reduction.
		ReduceModifier.Add(ELogicResType.eStart, 1);
		ReduceModifier.Add(ELogicResType.Health, 1);
		ReduceModifier.Add(ELogicResType.Jeep, 1);
	}

	/// <summary>
	/// Rebuilds every multiplier from scratch so items that left the inventory stop counting: an
	/// item with EffectValue 25 gives 1 - 0.25 = 0.75. Two items with the same effect overwrite
	/// rather than stack, so the last one enumerated decides.
	/// </summary>
	private void UpdateReduceModifier()
	{
		ReduceModifier[ELogicResType.eStart] = 1;
		ReduceModifier[ELogicResType.Health] = 1;
		ReduceModifier[ELogicResType.Jeep] = 1;

		foreach (ItemListTableStatic i in inventoryDicBySlotId.Values) {
			if (i == null)
				continue;
			else {
				switch ((EItemEffectType)i.EffectType) {
				case EItemEffectType.reduce_fuel_cost:
					ReduceModifier[ELogicResType.eStart] = 1 - (i.EffectValue / 100f);
					break;
				case EItemEffectType.reduce_health_cost:
					ReduceModifier[ELogicResType.Health] = 1 - (i.EffectValue / 100f);
					break;
				case EItemEffectType.reduce_jeep_cost:
					ReduceModifier[ELogicResType.Jeep] = 1 - (i.EffectValue / 100f);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Counts slots holding the id, so with one item per slot this is the number of copies; any
	/// type other than inventory counts the loot area.
	/// </summary>
	public int GetItemCount(int itemId, ESlotType type)
	{
		int ret = 0;
		if (type == ESlotType.inventory) {
			for (int i = 0; i < InventorySlotCount; i++) {
				ItemListTableStatic item = inventoryDicBySlotId[i];
				if (item != null && item.Id == itemId)
					ret++;
			}
		}
		else {
			for (int i = 0; i < LootSlotCount; i++) {
				ItemListTableStatic item = lootDicBySlotId[i];
				if (item != null && item.Id == itemId)
					ret++;
			}
		}
		return ret;
	}

	//return # of slots that are free
	public int CurrentLootCount()
	{
		int ret = 0;
		for (int i = 0; i < LootSlotCount; i++) {
			if (lootDicBySlotId[i] == null)
				ret++;
		}
		return ret;
	}

	//return # of slots that are free
	public int FreeInventorySlotCount()
	{
		int ret = 0;
		for (int i = 0; i < InventorySlotCount; i++) {
			if (inventoryDicBySlotId[i] == null)
				ret++;
		}
		return ret;
	}

	//return # of items added
	public int AddInventoryItem(int id, int count)
	{
		// The always-true predicate returns every item row; the loop takes the first row with a
		// matching id, and an unknown id places nothing and returns 0.
		List<ItemListTableStatic> all_items = StaticDataManager.Instance.Filter<ItemListTableStatic>((ItemListTableStatic obj) => {
			return true;
		});

		foreach (ItemListTableStatic item in all_items) {
			if (item.Id == id) {
				int currentCount = 0;
				// Fills the lowest free slots first and stops once count copies are placed: asking
				// for 3 with only slots 2 and 5 free places 2 and returns 2.
				for (int i = 0; i < InventorySlotCount; i++) {
					if (inventoryDicBySlotId[i] == null) {
						inventoryDicBySlotId[i] = item;
						currentCount++;
						if (currentCount == count) {
							UpdateReduceModifier();
							return currentCount;
						}
					}
				}
				UpdateReduceModifier();
				return currentCount;
			}
		}
		UpdateReduceModifier();
		return 0;
	}

	public int DeleteInventoryItem(int id, int count)
	{
		int ret = 0;
		// Walks from the highest slot downward, emptying matching slots until count have gone;
		// each removal also recomputes ReduceModifier.
		for (int i = InventorySlotCount - 1; i >= 0; i--) {
			if (inventoryDicBySlotId[i] != null) {
				if (inventoryDicBySlotId[i].Id == id) {
					RemoveInventory(i);
					ret++;
				}
			}
			if (ret == count) {
				break;
			}
		}
		return ret;
	}

	//return # of items added
	public int AddLootItem(int id, int count)
	{
		// Works like AddInventoryItem for the loot area but leaves ReduceModifier untouched, since
		// only inventory items feed it.
		List<ItemListTableStatic> all_items = StaticDataManager.Instance.Filter<ItemListTableStatic>((ItemListTableStatic obj) => {
			return true;
		});

		foreach (ItemListTableStatic item in all_items) {
			if (item.Id == id) {
				int currentCount = 0;
				for (int i = 0; i < LootSlotCount; i++) {
					if (lootDicBySlotId[i] == null) {
						lootDicBySlotId[i] = item;
						currentCount++;
						if (currentCount >= count) {
							return count;
						}
					}
				}
				return currentCount;
			}
		}
		return 0;
	}

	public void CleanLoot()
	{
		for (int i = 0; i < LootSlotCount; i++) {
			lootDicBySlotId[i] = null;
		}
	}

	//if there's no item with given id, return null
	public ItemListTableStatic GetInventoryBySlotId(int slotId)
	{
		// ContainsKey guards ids outside 0 to count minus one, which also read as null.
		return inventoryDicBySlotId.ContainsKey(slotId) ? inventoryDicBySlotId[slotId] : null;
	}

	//if there's no item with given id, return null
	public ItemListTableStatic GetLootBySlotId(int slotId)
	{
		return lootDicBySlotId.ContainsKey(slotId) ? lootDicBySlotId[slotId] : null;
	}

	/// <summary>
	/// Any slot type other than loot is treated as inventory.
	/// </summary>
	public void RemoveItem(int slotId, ESlotType slotType)
	{
		if (slotType == ESlotType.loot) {
			RemoveLoot(slotId);
		}
		else {
			RemoveInventory(slotId);
		}
	}

	/// <summary>
	/// Only inventory removals recompute ReduceModifier; RemoveLoot does not.
	/// </summary>
	private void RemoveInventory(int slotId)
	{
		//not found
		if (!inventoryDicBySlotId.ContainsKey(slotId)) {
			return;
		}
		inventoryDicBySlotId[slotId] = null;
		UpdateReduceModifier();
	}

	private void RemoveLoot(int slotId)
	{
		//not found
		if (!lootDicBySlotId.ContainsKey(slotId)) {
			return;
		}
		lootDicBySlotId[slotId] = null;
	}

	/// <summary>
	/// The item is removed before its effect applies, so ReduceModifier already excludes it; an
	/// effect type other than the three restores just removes the item, with no sound or resource
	/// change.
	/// </summary>
	public void ConsumeInventory(int slotId)
	{
		//not found
		if (!inventoryDicBySlotId.ContainsKey(slotId) || inventoryDicBySlotId[slotId] == null)
			return;
		ItemListTableStatic item = inventoryDicBySlotId[slotId];
		RemoveInventory(slotId);
		ELogicResType type = ELogicResType.eNone;
		switch ((EItemEffectType)item.EffectType) {
		case EItemEffectType.restore_fuel:
			SoundManager.PlaySFX("ui_refuel");
			type = ELogicResType.eStart;
			break;
		case EItemEffectType.restore_health:
			SoundManager.PlaySFX("ui_eat");
			type = ELogicResType.Health;
			break;
		case EItemEffectType.restore_jeep:
			SoundManager.PlaySFX("ui_car_repair");
			type = ELogicResType.Jeep;
			break;
		}

		if (type != ELogicResType.eNone) {
			Dictionary<ELogicResType, int> changed = new Dictionary<ELogicResType, int>();
			changed.Add(type, item.EffectValue);
			// EffectValue is passed as a delta, so LogicResManager adds it to the current value
			// and clamps the result between 0 and the maximum.
			LogicResManager.Instance.ChangeCurResValue(changed, EResChangeReason.none);
		}
	}

	private void SwitchInventoryInventory(int slot1Id, int slot2Id)
	{
		ItemListTableStatic tmp = GetInventoryBySlotId(slot1Id);
		ItemListTableStatic tmp2 = GetInventoryBySlotId(slot2Id);
		inventoryDicBySlotId[slot1Id] = tmp2;
		inventoryDicBySlotId[slot2Id] = tmp;
	}

	private void SwitchLootLoot(int slot1Id, int slot2Id)
	{
		ItemListTableStatic tmp = GetLootBySlotId(slot1Id);
		ItemListTableStatic tmp2 = GetLootBySlotId(slot2Id);
		lootDicBySlotId[slot1Id] = tmp2;
		lootDicBySlotId[slot2Id] = tmp;
	}

	/// <summary>
	/// Needs an item in the loot slot; if the inventory slot is empty this becomes a move that
	/// leaves the loot slot null.
	/// </summary>
	private void SwitchLootInventory(int lootSlotId, int inventorySlotId)
	{
		ItemListTableStatic lootItem = GetLootBySlotId(lootSlotId);
		ItemListTableStatic inventoryItem = GetInventoryBySlotId(inventorySlotId);
		if (lootItem == null) {
			return;
		}
		lootDicBySlotId[lootSlotId] = inventoryItem;
		inventoryDicBySlotId[inventorySlotId] = lootItem;
		UpdateReduceModifier();

	}

	/// <summary>
	/// Mirror of the method above: the first parameter still names the loot slot, and an item must
	/// sit in the inventory slot.
	/// </summary>
	private void SwitchInventoryLoot(int lootSlotId, int inventorySlotId)
	{
		ItemListTableStatic lootItem = GetLootBySlotId(lootSlotId);
		ItemListTableStatic inventoryItem = GetInventoryBySlotId(inventorySlotId);
		if (inventoryItem == null) {
			return;
		}
		lootDicBySlotId[lootSlotId] = inventoryItem;
		inventoryDicBySlotId[inventorySlotId] = lootItem;
		UpdateReduceModifier();
	}

	/// <summary>
	/// For both cross-area types, slot1Id indexes the loot area and slot2Id the inventory,
	/// following the parameter order of the two helpers.
	/// </summary>
	public void SwitchItems(int slot1Id, int slot2Id, ESwitchType switchType)
	{
		switch (switchType) {
		case ESwitchType.loot_loot:
			SwitchLootLoot(slot1Id, slot2Id);
			break;
		case ESwitchType.loot_inventory:
			SwitchLootInventory(slot1Id, slot2Id);
			break;
		case ESwitchType.inventory_loot:
			SwitchInventoryLoot(slot1Id, slot2Id);
			break;
		case ESwitchType.inventory_inventory:
			SwitchInventoryInventory(slot1Id, slot2Id);
			break;
		}

		if (FreeInventorySlotCount() != InventorySlotCount) {
			OnInventoryNEmpty.Invoke( );
		}
	}

	// summary:
	//        Get current selected slot item
	//return: 
	//        ItemListTableStatic, item information
	public ItemListTableStatic GetCurrentSelectedItem(int currentSelectedSlotId, ESlotType currentSelectedSlotType)
	{
		if (currentSelectedSlotType == ESlotType.loot) {
			return lootDicBySlotId.ContainsKey(currentSelectedSlotId) ? lootDicBySlotId[currentSelectedSlotId] : null;
		}
		if (currentSelectedSlotType == ESlotType.inventory) {
			return inventoryDicBySlotId.ContainsKey(currentSelectedSlotId) ? inventoryDicBySlotId[currentSelectedSlotId] : null;
		}
		return null;
	}

	/// <summary>
	/// Uses two cursors: the loot cursor visits every loot slot once, while the inventory cursor
	/// only moves forward, past filled slots and past each slot it fills. With loot in slots 0 and
	/// 1 and inventory slot 0 filled, the loot lands in inventory slots 1 and 2.
	/// </summary>
	public void GrabAll()
	{
		int inventorySlotId = 0;
		for (int lootSlotId = 0; lootSlotId < LootSlotCount; lootSlotId++) {
			while (inventorySlotId < InventorySlotCount) {
				if (lootDicBySlotId[lootSlotId] == null) {
					break;
				}
				if (inventoryDicBySlotId[inventorySlotId] != null) {
					inventorySlotId++;
				}
				else {
					SwitchLootInventory(lootSlotId, inventorySlotId);
					inventorySlotId++;
					// Filling the last inventory slot ends the method here, before the non-empty
					// check below.
					if (inventorySlotId == InventorySlotCount) {
						return;
					}
				}
			}
		}
		if (FreeInventorySlotCount() != InventorySlotCount) {
			OnInventoryNEmpty.Invoke();
		}
	}
	/// <summary>
	/// Save keys are these members' ordinals as strings, from "0" to "3", so reordering them
	/// changes which stored entry each one reads.
	/// </summary>
	private enum SaveLoadItem {
		InventoryDic,
		LootDic,
		IsFirstTimeNEmpty,
		ReduceModifiers
	}

	private string T(SaveLoadItem item) {
		return ((int)item).ToString ();
	}

	public Dictionary<string, object> Serialize(SerializationContext context) {
		Dictionary<string, object> dict = new Dictionary<string, object>();

		List<object> inventoryList = new List<object> ();
		foreach (KeyValuePair <int, ItemListTableStatic> pair in inventoryDicBySlotId) {
			Dictionary <string, object> temp = new Dictionary <string, object> ();
			temp ["K"] = pair.Key;
			// Each slot is stored with K as the slot id and V as the item id, using 0 for an empty
			// slot.
			temp ["V"] = pair.Value == null ? 0 : pair.Value.Id;

			inventoryList.Add(temp);
		}
		dict [T(SaveLoadItem.InventoryDic)] = inventoryList;

		List<object> lootList = new List<object> ();
		foreach (KeyValuePair <int, ItemListTableStatic> pair in lootDicBySlotId) {
            Dictionary <string, object> temp = new Dictionary <string, object> ();
            temp ["K"] = pair.Key;
			temp ["V"] = pair.Value == null ? 0 : pair.Value.Id;

			lootList.Add(temp);
		}

		List<object> reduces = new List<object> ();
		foreach (var reduce in ReduceModifier) {
			Dictionary<string, object> temp = new Dictionary<string, object>();
			temp ["K"] = (int)reduce.Key;
			temp ["V"] = reduce.Value;

			reduces.Add (temp);
		}

		dict [T(SaveLoadItem.LootDic)] = lootList;
		dict [T(SaveLoadItem.IsFirstTimeNEmpty)] = IsFirstTimeNotEmpty;
		dict [T (SaveLoadItem.ReduceModifiers)] = reduces;
		return dict;
	}

	/// <summary>
	/// Writes through the indexers, so slots and modifiers absent from the save keep their current
	/// values; Initialize must have created the dictionaries first.
	/// </summary>
	public void Deserialize(SerializationContext context, CWDictionary<string, object> data) {
		List <object> inventoryList = data[T(SaveLoadItem.InventoryDic)] as List<object>;
		for (int i = 0; i < inventoryList.Count; i++) {
			var dict = inventoryList [i] as Dictionary <string, object>;

			int key  = Convert.ToInt16(dict ["K"]);
			int value = Convert.ToInt16(dict ["V"]);

			// Every saved id, 0 included, is passed to StaticDataManager.Get, and whatever it
			// returns is stored in the slot.
			ItemListTableStatic item = StaticDataManager.Instance.Get <ItemListTableStatic> (value);
			inventoryDicBySlotId [key] = item;
		}

		List<object> lootList = data [T(SaveLoadItem.LootDic)] as List<object>;
		for (int i = 0; i < lootList.Count; i++) {
			var dict = lootList [i] as Dictionary<string, object>;

			int key = Convert.ToInt16 (dict ["K"]);
			int value = Convert.ToInt16 (dict ["V"]);

			ItemListTableStatic item = StaticDataManager.Instance.Get <ItemListTableStatic> (value);
			lootDicBySlotId [key] = item;
		}

		List<object> reduces = data [T (SaveLoadItem.ReduceModifiers)] as List<object>;
		for (int i = 0; i < reduces.Count; i++) {
			var dict = reduces [i] as Dictionary<string, object>;

			int key = Convert.ToInt16 (dict ["K"]);
			float value = Convert.ToSingle (dict ["V"]);

			// Modifiers come straight from the save instead of being recomputed from the restored
			// inventory.
			ReduceModifier [(ELogicResType)key] = value;
		}

		IsFirstTimeNotEmpty = Convert.ToBoolean(data [T(SaveLoadItem.IsFirstTimeNEmpty)]);
	}
}
