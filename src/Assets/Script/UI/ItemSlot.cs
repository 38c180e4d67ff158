// One slot button of the inventory panel: a click selects, moves or swaps the item in that slot.
using UnityEngine.UI;

namespace Assets.Script.UI
{
	public class ItemSlot
	{
		public Button button;
		public ESlotType slotType;
		public int slotId;

		public void Init()
		{
			button.onClick.AddListener(() => button.GetComponentInParent<Panel_Inventory>().OnClickSlot(slotId, slotType));
		}
	}
}
