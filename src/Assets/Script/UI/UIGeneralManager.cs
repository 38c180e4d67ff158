// The UI that outlives the scenes: menus, popups, message boxes, the loading page; a panel belongs to the scene it is shown in (the loading page keeps itself across loads).
using UnityEngine;

namespace Assets.Script.UI
{
	public class UIGeneralManager : UIPanelManager
	{
		public static UIGeneralManager Instance { get; private set; }

		// Set when a game starts or ends: the title opens the scenario selection at once.
		public bool needShowSenario { get; set; }

		protected override Transform PanelParent
		{
			get { return null; }
		}

		// On the common managers' object, which CommonManager keeps across scene loads; a second one (the first scene loaded again) goes.
		private void Awake()
		{
			if (Instance != null)
			{
				Destroy(gameObject);
				return;
			}
			Instance = this;
		}

		// A new message box (one already shown is closed) with the type's title.
		public static Panel_PopUpMessageBox MessageBox(EMBType type, string message, EMBButton buttons)
		{
			Panel_PopUpMessageBox messageBox = MessageBox(string.Empty, message, buttons);
			messageBox.type = type;
			return messageBox;
		}

		public static Panel_PopUpMessageBox MessageBox(string title, string message, EMBButton buttons)
		{
			Panel_PopUpMessageBox messageBox = Instance.ShowPanel(UIPanelType.PopUp_MessageBox, true) as Panel_PopUpMessageBox;
			messageBox.title = title;
			messageBox.message = message;
			messageBox.style = buttons;
			return messageBox;
		}
	}
}
