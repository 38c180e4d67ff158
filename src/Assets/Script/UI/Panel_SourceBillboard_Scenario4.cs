// Scenario 4's billboard: besides the base icons, a follower icon over each city (LeoFollowerIcon: the follower Leo recruited there,
// its countdown, and the bribe button that turns it), made with the city icons and updated each frame after them.
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;

namespace Assets.Script.UI
{
	public class Panel_SourceBillboard_Scenario4 : Panel_SourceBillboard
	{
		public LeoFollowerIcon LeoFollowerIconPrefab;

		protected Dictionary<int, LeoFollowerIcon> _followerIconDic = new Dictionary<int, LeoFollowerIcon>();

		public override void OnShowPanel()
		{
			base.OnShowPanel();
			// The follower icons are built only on the first show, one per city key. Later shows
			// reuse them.
			if (_followerIconDic.Count > 0)
			{
				return;
			}
			GlobalTableStatic globalTable = WorldManager.Instance.GlobalTable;
			foreach (KeyValuePair<int, SourceIcon> pair in _SourceIconDictionary)
			{
				LeoFollowerIcon icon = Instantiate(LeoFollowerIconPrefab);
				icon.transform.SetParent(LeoContainer.transform);
				icon.gameObject.name = "Follower_" + pair.Key + "_Icon";
				icon.cityIcon = pair.Value;
				icon.cityObj = pair.Value.source;
				icon.CarbonFollowerPrice = globalTable.CarbonFollowerPrice;
				icon.AwarenessFollowerPrice = globalTable.AwarenessFollowerPrice;
				icon.CCSFollowerPrice = globalTable.CCSFollowerPrice;
				icon.SpecialFollowerPrice = globalTable.SpecialFollowerPrice;
				icon.carbonFollowerWait = globalTable.CarbonFollowerStrength;
				icon.awarenessFollowerWait = globalTable.AwarenessFollowerStrength;
				icon.ccsFollowerWait = globalTable.CCSFollowerStrength;
				icon.specialFollowerWait = globalTable.SpecialFollowerStrength;
				icon.Initialize();
				_followerIconDic.Add(pair.Key, icon);
			}
		}

		/// <summary>
		/// Skipped while the billboard has its icons hidden.
		/// </summary>
		private void LateUpdate()
		{
			if (_IsIconHide)
			{
				return;
			}
			foreach (LeoFollowerIcon icon in _followerIconDic.Values)
			{
				icon.UpdateLeoIcon();
			}
		}
	}
}
