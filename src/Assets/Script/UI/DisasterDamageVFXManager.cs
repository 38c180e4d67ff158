// Shows the damage a disaster does to a city as a rising number over the city's icon (DisasterManager.DisasterDamageVFXPrefab), hidden while the HUD is faded out.
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.Skill;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
	public class DisasterDamageVFXManager : MonoBehaviour
	{
		// seconds a damage number stays, and how far it rises meanwhile
		public float showTime = 1.5f;
		public float riseHeight = 30f;

		/// <summary>
		/// One number on screen: its object, its local start position and the seconds it has shown.
		/// </summary>
		private class DamageVFX
		{
			public GameObject vfx;
			public Vector3 start;
			public float time;
		}

		private readonly List<DamageVFX> _damageVFXs = new List<DamageVFX>();
		/// <summary>
		/// Remembered so that a number spawned while the HUD is faded out starts hidden.
		/// </summary>
		private bool _isShowDamageInfo = true;

		public void Initialize()
		{
			Reset();
		}

		/// <summary>
		/// Destroys every number still showing and makes new ones visible again.
		/// </summary>
		public void Reset()
		{
			foreach (DamageVFX damageVFX in _damageVFXs)
			{
				Destroy(damageVFX.vfx);
			}
			_damageVFXs.Clear();
			_isShowDamageInfo = true;
		}

		public void PlayDisasterDamageVFXOnSourceIcon(DisasterBase disaster, long damage, int sourceId)
		{
			Panel_SourceBillboard billboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
			GameObject vfx = Instantiate(DisasterManager.Instance.DisasterDamageVFXPrefab);
			vfx.transform.SetParent(transform, false);
			// The number is placed over the icon in world space; its local position is then kept
			// as the start that the rise is added to.
			vfx.transform.position = billboard.GetSourceIcon(sourceId).transform.position;

			Text text = vfx.GetComponentInChildren<Text>(true);
			// Damage is scaled for display and rounded: 12 damage with a multiplier of 2.5 shows
			// "-30".
			text.text = "-" + Mathf.RoundToInt(damage * DisasterManager.Instance.displayMultiplyOnDamage);
			SDisasterVFXBg bg;
			// A disaster type with no background entry keeps the prefab's text colour.
			if (DisasterManager.Instance.DisasterVFXBgPrefabDictionary.TryGetValue(disaster.type, out bg))
			{
				text.color = bg.highlightColor;
			}

			vfx.SetActive(_isShowDamageInfo);
			_damageVFXs.Add(new DamageVFX { vfx = vfx, start = vfx.transform.localPosition });
		}

		public void ShowDamageInfo()
		{
			_SetDamageInfoVisible(true);
		}

		public void HideDamageInfo()
		{
			_SetDamageInfoVisible(false);
		}

		private void _SetDamageInfoVisible(bool isShow)
		{
			_isShowDamageInfo = isShow;
			foreach (DamageVFX damageVFX in _damageVFXs)
			{
				damageVFX.vfx.SetActive(isShow);
			}
		}

		private void Update()
		{
			// Walks backwards so that RemoveAt does not skip the next number.
			for (int i = _damageVFXs.Count - 1; i >= 0; i--)
			{
				DamageVFX damageVFX = _damageVFXs[i];
				damageVFX.time += Time.deltaTime;
				if (damageVFX.time >= showTime)
				{
					Destroy(damageVFX.vfx);
					_damageVFXs.RemoveAt(i);
					continue;
				}
				// The rise is linear: with the defaults a number is 15 up after 0.75 s; time runs
				// on while hidden, so hidden numbers still expire.
				damageVFX.vfx.transform.localPosition = damageVFX.start + Vector3.up * (riseHeight * damageVFX.time / showTime);
			}
		}
	}
}
