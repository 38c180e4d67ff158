// Base of the UI managers: a panel of the UIPanelInfo list is made from its prefab (Resources) on first show, initialized once and kept; shown, hidden and destroyed by type.
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.UI
{
	public abstract class UIPanelManager : MonoBehaviour
	{
		// Set by the scene: the prefab path of each panel type this manager shows.
		public List<UIPanelInfo> PanelInfoList;
		public Camera UICamera;

		private readonly Dictionary<UIPanelType, UIPanelBase> m_panels = new Dictionary<UIPanelType, UIPanelBase>();
		private UIPanelBase m_hidingPanel;

		// The object new panels go under (null: the root of the current scene).
		protected abstract Transform PanelParent { get; }

		// The panel made for that type, shown or hidden; null if none was made (or it has been destroyed).
		public UIPanelBase GetPanel(UIPanelType panelType)
		{
			UIPanelBase panel;
			return m_panels.TryGetValue(panelType, out panel) && panel != null ? panel : null;
		}

		// Shows the panel if it is hidden, hides it if it is shown.
		public UIPanelBase ShowPanel(UIPanelType panelType)
		{
			UIPanelBase panel = GetPanel(panelType);
			return ShowPanel(panelType, panel == null || !panel.gameObject.activeSelf);
		}

		// Showing a panel that is already shown: destroyCurPanel closes and destroys it and shows a new one in its place, else it is left as it is.
		public UIPanelBase ShowPanel(UIPanelType panelType, bool isShow, bool destroyCurPanel = true)
		{
			UIPanelBase panel = GetPanel(panelType);
			// A panel that closes itself again from its own OnHidePanel (Panel_share) is already closing.
			if (panel != null && panel == m_hidingPanel)
			{
				return panel;
			}
			if (panel != null && panel.gameObject.activeSelf)
			{
				if (isShow && !destroyCurPanel)
				{
					return panel;
				}
				_HidePanel(panelType, panel);
				if (!isShow)
				{
					return panel;
				}
				DestroyPanel(panelType);
				panel = null;
			}
			else if (!isShow)
			{
				return panel;
			}
			if (panel == null && (panel = _CreatePanel(panelType)) == null)
			{
				return null;
			}
			panel.gameObject.SetActive(true);
			panel.OnShowPanel();
			return panel;
		}

		public void DestroyPanel(UIPanelType panelType)
		{
			UIPanelBase panel = GetPanel(panelType);
			m_panels.Remove(panelType);
			if (panel != null)
			{
				panel.OnDestroyPanel();
				Destroy(panel.gameObject);
			}
		}

		// Whether a shown panel, other than the one being hidden, keeps the game time stopped.
		internal bool HasStopGamePanel()
		{
			foreach (UIPanelBase panel in m_panels.Values)
			{
				if (panel != null && panel != m_hidingPanel && panel.gameObject.activeSelf && panel.GetTimeType() == UITimeType.StopGame)
				{
					return true;
				}
			}
			return false;
		}

		private void _HidePanel(UIPanelType panelType, UIPanelBase panel)
		{
			UIPanelBase outerHidingPanel = m_hidingPanel;
			m_hidingPanel = panel;
			panel.OnHidePanel();
			m_hidingPanel = outerHidingPanel;
			panel.gameObject.SetActive(false);
			if (panel.IsPanelDestroyOnHide())
			{
				DestroyPanel(panelType);
			}
		}

		private UIPanelBase _CreatePanel(UIPanelType panelType)
		{
			foreach (UIPanelInfo info in PanelInfoList)
			{
				if (info.type == panelType)
				{
					UIPanelBase panel = Instantiate(Resources.Load<GameObject>(info.path), PanelParent).GetComponent<UIPanelBase>();
					m_panels[panelType] = panel;
					panel.Initialize();
					return panel;
				}
			}
			Debug.LogError(GetType().Name + ": no panel prefab for " + panelType);
			return null;
		}
	}
}
