/*
 * Updates this region's active currency and awareness entries in scenario 5, scaling each profit
 * by the share of source nodes that are not destroyed. Import and export entries pay into their
 * harbor, and other entries pay into the region. Spent or orphaned entries are removed after the
 * loop, and the money pack effect follows the region's own gain.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Assets.Script.Manager;
using Assets.Script.UI;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Facebook.Unity;

namespace Assets.Script.Data
{
	public class Region_Scenario5 : Region, SaveLoad.ISerializableData
	{
		protected override void _UpdateCurrencyAwareness()
		{
			if (currencyAwarenessDatas.Count == 0)
			{
				_ShowHideMoneyPack(false, true);
				return;
			}

			float gain_currency = 0;
			List<CurrencyAwarenessData> removeCas = new List<CurrencyAwarenessData>();

			float totalSourceActiveFactor = 0;
			foreach(var sourceNode in sourceNodeDictionary.Values)
			{
				if (!sourceNode.GetIsDestroyed())
					totalSourceActiveFactor += 1;
			}
			// For example, 3 live nodes out of 4 give k = 0.75.
			float k = totalSourceActiveFactor / sourceNodeDictionary.Count;
			
			foreach (var cad in currencyAwarenessDatas)
			{
				LearntAbility learnAbility = AbilityManager.Instance.AbilityDictionary[cad.id];	
				if (learnAbility.skillType == SkillType.IMPORT_EXPORT)
				{
					// The harbor key combines region and link; for example, region 3 with link 5
					// gives 305. Harbor income is not added to gain_currency, so it does not drive
					// the ring speed.
					int harborId = regionId*100 + learnAbility.affectLink;
					var harborData = WorldManager.Instance.harborDatas[harborId];
					if (harborData.IsActive)
					{
						harborData.currencyNotCollect += cad.UpdateProfit() * k;
						_IncreaseResearchAwareness(cad.UpdateAwareness());
					}
					else	removeCas.Add(cad);
				}
				else
				{					
					float currency = cad.UpdateProfit() * k;
					_currencyNotCollect += currency;
					gain_currency += currency;
					_IncreaseResearchAwareness(cad.UpdateAwareness());
				}
				
				if (!removeCas.Contains(cad) && cad.IsFinishedChange())
				{
					removeCas.Add(cad);
				}
			}

			if (moneyPackVFX != null)
			{
				moneyPackVFX.OnUpdateRingSpeed(gain_currency);
				if (gain_currency <= 0)	_ShowHideMoneyPack(false, true);
			}

			// Removal waits until after the loop because changing the list during a foreach would
			// throw.
			foreach (var cas in removeCas)
			{
				currencyAwarenessDatas.Remove(cas);
			}
			removeCas.Clear();
			_showTime++;
		}
	}
}
