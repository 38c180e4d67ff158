// Flies each rise of the world temperature to the HUD's thermometer (Panel_InGameHUD.temperaturePointTarget).
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.UI
{
	public class TemperatureGetVFXManager : FlyPointVFXManager
	{
		/// <summary>
		/// The temperature last seen, so each frame flies only the rise since then.
		/// </summary>
		private float _lastTemperature;

		protected override RectTransform Target
		{
			get
			{
				Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
				return hud == null ? null : hud.temperaturePointTarget;
			}
		}

		public override void Reset()
		{
			base.Reset();
			// Taken at reset so that the temperature already reached does not fly.
			_lastTemperature = WorldManager.Instance.WorldTemperature;
		}

		protected override GameObject SpawnVFX()
		{
			return Instantiate(WorldManager.Instance.TemperatureGetVFXPrefab);
		}

		protected override void Update()
		{
			float temperature = WorldManager.Instance.WorldTemperature;
			// Only rises fly: going from 1.2 to 1.5 flies 0.3, while a drop only lowers the
			// baseline.
			if (temperature > _lastTemperature)
			{
				Fly(temperature - _lastTemperature);
			}
			_lastTemperature = temperature;
			// Runs after Fly so that a new flight moves in the frame it starts.
			base.Update();
		}
	}
}
