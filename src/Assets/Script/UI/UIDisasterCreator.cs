// The HUD's disaster button: with a disaster token the player aims it (the precast shows where it will spread) and releases it on a block, which starts the player's hot air there (DisasterManager.CreateUserDisaster); in scenario 5 the tokens fall on random candidate blocks instead.
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Skill;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
	public class UIDisasterCreator : MonoBehaviour
	{
		// the disaster being aimed; NONE while the button is idle (the HUD's other buttons, the tutorial and the game's end cancel by setting it)
		public EDisasterType activeType;
		public Panel_InGameHUD hud;

		// prefab parts: the gauge to the next token, the token count, the glow of a ready token, and what shows while aiming
		public Image tokenFill;
		public Text tokenCount;
		public GameObject readyEffect;
		public GameObject aimingEffect;

		private bool m_ShowVisuals = true;
		private Block m_Target;
		private DisasterPrecastEffect m_Precast;
		private DisasterPrecastFullScreen m_FullScreen;
		private DisasterPrecastFullScreen_Low m_FullScreenLow;

		public void Initialize()
		{
			EventManager.Instance.OnClickEarth -= OnClickEarth;
			EventManager.Instance.OnClickEarth += OnClickEarth;
		}

		public void Reset()
		{
			InactiveButton();
			m_ShowVisuals = true;
		}

		public bool IsButtonActive()
		{
			return activeType != EDisasterType.NONE;
		}

		// the tutorial hides the token glow and count once the first disaster is out
		public void ShowHideVisualSomeElements(bool show)
		{
			m_ShowVisuals = show;
			_UpdateVisuals();
		}

		// The button: with a token (no tutorial lock, no cool down) it starts aiming, pressed again it stops.
		public void OnClickDisasterButton()
		{
			if (IsButtonActive())
			{
				InactiveButton();
				return;
			}
			DisasterManager dm = DisasterManager.Instance;
			if (WorldManager.Instance.FobitDisasterButtonForTutorial || hud.disableButtonImage.activeSelf || !Singleton<GameSettings>.Instance.userDisaterCreation
				|| dm.IsDuringCoolDown || dm.disasterPointManager.userAvailableDisasterCount <= 0)
			{
				return;
			}
			SoundManager.PlaySFX("ui_general_click");
			activeType = EDisasterType.HOTAIR;
			dm.IsShowIllegalPlaceTip = false;
			UIManager.Instance.ShowPanel(UIPanelType.Disaster_Precast, true, false);
			GameObject uiCamera = GameObject.Find("UI/UICamera");
			if (Singleton<GlobalSettings>.Instance.IsUseHighQuality)
			{
				m_FullScreen = uiCamera.AddComponent<DisasterPrecastFullScreen>();
			}
			else
			{
				m_FullScreenLow = uiCamera.AddComponent<DisasterPrecastFullScreen_Low>();
			}
			m_Precast = gameObject.AddComponent<DisasterPrecastEffect>();
			// scenario 5: the tokens fall on random candidate blocks, highlighted while aiming
			dm.CalcDisasterCandidateBlocks(dm.disasterPointManager.userAvailableDisasterCount);
			dm.HighlightDisasterCandidateBlocks(true);
			_UpdateVisuals();
		}

		// Aims at a block: the camera turns it under the precast's sight (in a scripted sequence, e.g. the tutorial's first disaster, the camera is the sequence's).
		public void OnSelectBlock(int blockId)
		{
			if (!IsButtonActive() || !WorldManager.Instance.GetBlockDictionary().TryGetValue(blockId, out m_Target))
			{
				return;
			}
			DisasterManager.Instance.IsShowIllegalPlaceTip = false;
			if (!WorldManager.Instance.IsSequenceStart)
			{
				CameraControl.Instance.SetCameraLookEarthPosition(m_Target.transform.position, CameraControl.Instance.targetCamera.fieldOfView);
			}
		}

		// Releases the token on the aimed block (else the one under the sight); a dead block only shows the illegal place tip.
		public void OnRelease()
		{
			if (!IsButtonActive())
			{
				return;
			}
			Block block = m_Target;
			RaycastHit hit;
			if (block == null && Physics.Raycast(m_Precast.m_EarthCamera.ViewportPointToRay(DisasterPrecastEffect.s_ray_viewPos), out hit))
			{
				block = hit.collider.GetComponent<Block>();
			}
			DisasterManager dm = DisasterManager.Instance;
			if (dm.GetDisasterCandidateBlocks() != null)
			{
				dm.HighlightDisasterCandidateBlocks(false);
				dm.TriggerDisastersOnCandidateBlocks();
				InactiveButton();
				dm.StartCoolDown();
				return;
			}
			if (block == null || !dm.ShouldBlockHighlightForDisaster(block.blockId))
			{
				dm.IsShowIllegalPlaceTip = true;
				return;
			}
			EDisasterType type = activeType;
			InactiveButton();
			dm.CreateUserDisaster(type, block.transform.position, block.transform.position);
			dm.StartCoolDown();
		}

		public void InactiveButton()
		{
			if (activeType != EDisasterType.NONE)
			{
				DisasterManager.Instance.HighlightDisasterCandidateBlocks(false);
			}
			activeType = EDisasterType.NONE;
			m_Target = null;
			DisasterManager.Instance.IsShowIllegalPlaceTip = false;
			if (m_Precast != null)
			{
				// no more aiming before it goes at the end of the frame
				m_Precast.enabled = false;
				m_Precast.DestroyManual();
				Destroy(m_Precast);
				m_Precast = null;
				UIManager.Instance.ShowPanel(UIPanelType.Disaster_Precast, false, false);
			}
			if (m_FullScreen != null)
			{
				m_FullScreen.DestroyManual();
				Destroy(m_FullScreen);
				m_FullScreen = null;
			}
			if (m_FullScreenLow != null)
			{
				m_FullScreenLow.DestroyManual();
				Destroy(m_FullScreenLow);
				m_FullScreenLow = null;
			}
			_UpdateVisuals();
		}

		// a tap on a block while aiming aims there, a second tap on it releases
		private void OnClickEarth(object sender, EarthClickEventArgs args)
		{
			if (!IsButtonActive() || args.block == null)
			{
				return;
			}
			if (args.block == m_Target)
			{
				OnRelease();
			}
			else
			{
				OnSelectBlock(args.block.blockId);
			}
		}

		private void Update()
		{
			if (!IsButtonActive() && m_Precast != null)
			{
				InactiveButton();
			}
			_UpdateVisuals();
		}

		private void _UpdateVisuals()
		{
			DisasterPointManager points = DisasterManager.Instance.disasterPointManager;
			tokenFill.fillAmount = points.userDisasterPointProgress;
			tokenCount.text = points.userAvailableDisasterCount.ToString();
			tokenCount.gameObject.SetActive(m_ShowVisuals);
			readyEffect.SetActive(m_ShowVisuals && !IsButtonActive() && points.userAvailableDisasterCount > 0);
			aimingEffect.SetActive(IsButtonActive());
		}
	}
}
