// Flies the dark force points (DFP) the player gains to the HUD's DFP counter; a point that lands is announced as arrived.
using System;
using Assets.Script.Manager;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.UI
{
	public class DarkForcePointVFXManager : FlyPointVFXManager
	{
		public static DarkForcePointVFXManager Instance { get; private set; }

		// handed by Panel_InGameHUD when it shows
		[NonSerialized]
		public RectTransform darkForcePointTarget;

		protected virtual EPoolObjectType PoolType
		{
			get { return EPoolObjectType.DARKFORCE_POINT_NEW; }
		}

		protected override RectTransform Target
		{
			get { return darkForcePointTarget; }
		}

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.OnDarkForcePointIncreased -= OnDarkForcePointIncreased;
			}
			Instance = null;
		}

		public override void Initialize()
		{
			EventManager.Instance.OnDarkForcePointIncreased += OnDarkForcePointIncreased;
			base.Initialize();
		}

		private void OnDarkForcePointIncreased(object sender, DarkForcePointIncreasedEventArgs args)
		{
			Fly(args.darkForcePoint);
		}

		// the 3D coin comes from the pool, the 2D one from DisasterManager's prefab (as Panel_InGameHUD's phase-change coin)
		protected override GameObject SpawnVFX()
		{
			if (DarkForceManager.Instance.IsDarkForceVFX3D)
			{
				return SimpleObjectPool.Instance.SpawnObject(PoolType);
			}
			return Instantiate(DisasterManager.Instance.DarkForcePointVFXPrefab);
		}

		protected override void RecycleVFX(GameObject vfx)
		{
			if (DarkForceManager.Instance.IsDarkForceVFX3D)
			{
				SimpleObjectPool.Instance.RecycleObject(vfx);
			}
			else
			{
				Destroy(vfx);
			}
		}

		protected override void OnArrive(float value)
		{
			EventManager.Instance.DispatchEvent(new DarkForcePointVFXArriveDestEventArgs(-1, Mathf.RoundToInt(value)));
		}
	}
}
