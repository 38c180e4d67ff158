// Plays the hint VFX (DisasterManager.HintVFXPrefab) on the HUD's disaster button while the player has a disaster token to cast.
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.UI
{
	public class DisasterHintVFXManager : MonoBehaviour
	{
		private GameObject _hintVFX;

		public void Initialize()
		{
			_hintVFX = Instantiate(DisasterManager.Instance.HintVFXPrefab);
			_hintVFX.transform.SetParent(transform, false);
			Reset();
		}

		public void Reset()
		{
			_hintVFX.SetActive(false);
		}

		private void Update()
		{
			Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
			bool show = hud != null && hud.gameObject.activeInHierarchy && hud.uiDisaterCreator.gameObject.activeInHierarchy
				&& DisasterManager.Instance.disasterPointManager.userAvailableDisasterCount > 0;
			if (show)
			{
				_hintVFX.transform.position = hud.uiDisaterCreator.transform.position;
			}
			if (_hintVFX.activeSelf != show)
			{
				_hintVFX.SetActive(show);
			}
		}
	}
}
