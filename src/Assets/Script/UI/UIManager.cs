// The panels of a scenario scene (HUD, billboards, news, ability map, ...), the scene's music and start hints, and the UI state saved with the game.
using System;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.UI
{
	public class UIManager : UIPanelManager, ISerializableData
	{
		private enum SaveLoadItem
		{
			CLICKEDITEMS,
		}

		public static UIManager Instance { get; private set; }

		// Set by the scene: its music connection in each game phase (the last one also serves the later phases) and the keys of the start news' hints.
		public string[] SoundConnections = { "mus_ingame_phase1", "mus_ingame_phase2", "mus_ingame_phase3", "mus_ingame_phase4" };
		public string Loc_Start_Hint_1 = "LOC_Start_Hint_1";
		public string Loc_Start_Hint_2 = "LOC_Start_Hint_2";

		public bool IsProcessing { get; set; }

		// The info page's selected statistics (Panel_SubInfo2), by item index.
		public Dictionary<int, bool> clickedItemsDic { get; set; }

		public string GetSoundConnection
		{
			get { return SoundConnections[Mathf.Min((int)WorldManager.Instance.CurrentGamePhase, SoundConnections.Length) - 1]; }
		}

		protected override Transform PanelParent
		{
			get { return transform; }
		}

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public void Initialize()
		{
			clickedItemsDic = new Dictionary<int, bool>();
			IsProcessing = false;
		}

		public void Reset()
		{
			clickedItemsDic.Clear();
			IsProcessing = false;
		}

		// Until the start region is chosen the HUD shows only its start hint and the billboards are off.
		public static void ShowHideUIForGameStart(bool show)
		{
			Panel_InGameHUD hud = Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
			if (hud != null)
			{
				hud.ShowHideForGameStart(show);
			}
			UIPanelBase billboard = Instance.GetPanel(UIPanelType.InGame_SourceBillboard);
			if (billboard != null)
			{
				billboard.gameObject.SetActive(show);
			}
		}

		// Whether a shown panel (of this scene or a general one) still needs the game time stopped.
		public bool NeedStopTime()
		{
			return HasStopGamePanel() || (UIGeneralManager.Instance != null && UIGeneralManager.Instance.HasStopGamePanel());
		}

		// The tutorial hint unlocks its next layout and shows it, staying open.
		public void OnFakeShowNextHint()
		{
			WorldManager.Instance.maxTutorialLayout++;
			GetPanel(UIPanelType.InGame_TutorialHint).OnShowPanel();
		}

		public Dictionary<string, object> Serialize(SerializationContext context)
		{
			Dictionary<string, object> clickedItems = new Dictionary<string, object>();
			foreach (KeyValuePair<int, bool> item in clickedItemsDic)
			{
				clickedItems[item.Key.ToString()] = item.Value;
			}
			Dictionary<string, object> data = new Dictionary<string, object>();
			data[T(SaveLoadItem.CLICKEDITEMS)] = clickedItems;
			return data;
		}

		public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
		{
			clickedItemsDic.Clear();
			foreach (KeyValuePair<string, object> item in (Dictionary<string, object>)data[T(SaveLoadItem.CLICKEDITEMS)])
			{
				clickedItemsDic[Convert.ToInt32(item.Key)] = Convert.ToBoolean(item.Value);
			}
		}

		private string T(SaveLoadItem item) { return ((int)item).ToString(); }
	}
}
