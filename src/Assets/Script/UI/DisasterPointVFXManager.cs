// Flies the disaster points (tokens' gauge) the player gains to the HUD's disaster point counter; a point that lands is announced as arrived.
using System;
using Assets.Script.Manager;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.UI
{
	public class DisasterPointVFXManager : FlyPointVFXManager
	{
		// handed by Panel_InGameHUD when it shows
		[NonSerialized]
		public RectTransform disaseterPointTarget;

		protected override RectTransform Target
		{
			get { return disaseterPointTarget; }
		}

		private void OnDestroy()
		{
			if (EventManager.Instance != null)
			{
				EventManager.Instance.OnDisasterPointIncreased -= OnDisasterPointIncreased;
			}
		}

		public override void Initialize()
		{
			EventManager.Instance.OnDisasterPointIncreased += OnDisasterPointIncreased;
			base.Initialize();
		}

		private void OnDisasterPointIncreased(object sender, DisasterPointIncreasedEventArgs args)
		{
			Fly(args.disasterPoint);
		}

		protected override GameObject SpawnVFX()
		{
			return SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_POINT);
		}

		protected override void RecycleVFX(GameObject vfx)
		{
			SimpleObjectPool.Instance.RecycleObject(vfx);
		}

		protected override void OnArrive(float value)
		{
			EventManager.Instance.DispatchEvent(new DisasterPointVFXArriveDestEventArgs(-1, value));
		}
	}
}
