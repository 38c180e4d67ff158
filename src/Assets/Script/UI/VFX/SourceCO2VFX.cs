// The CO2 bubble over a city or harbor icon (driven by CO2EffectBehaviour): idle and cloud states, the cloud's alpha, the collect button and the burst; a click on a full cloud calls onClickCO2Vfx.
using System;
using Assets.Script.GamePlay.Visual;
using UnityEngine;

namespace Assets.Script.UI.VFX
{
	public class SourceCO2VFX : MonoBehaviour
	{
		public Action onClickCO2Vfx;
		public Animator bubbleIdleAnimator;
		public Animator bubbleCloudAnimator;
		// the cloud's alpha follows its icon
		public CanvasGroup cloudCanvasGroup;
		// the button that collects the cloud (OnClickVFX), and the burst played when it is collected
		public GameObject co2Button;
		public GameObject bubbleExplosionVFX;

		private GameObject _belongObj;
		private CO2EffectBehaviour.EIconType _iconType;
		private int _iconId;

		public bool IsBubbleIdleOn { get; set; }
		public bool IsBubbleCloudOn { get; set; }
		// game time from which the full cloud is collectable (-1: not full)
		public int StartCanCollectGameTime { get; set; }

		public void Initialize(GameObject belongObj, CO2EffectBehaviour behaviour, CO2EffectBehaviour.EIconType iconType, int iconId)
		{
			_belongObj = belongObj;
			_iconType = iconType;
			_iconId = iconId;
			onClickCO2Vfx = null;
			IsBubbleIdleOn = false;
			IsBubbleCloudOn = false;
			StartCanCollectGameTime = -1;
			gameObject.name = "CO2VFX_" + belongObj.name;
			TrunOnOffCO2Button(false);
			PlayBubbleExplosionVFX(false);
			UpdateCloudVFXAlpha(0f);
		}

		// the alpha of the icon the bubble sits on (0 while it is hidden)
		public float GetBelongIconAlpha()
		{
			if (!_belongObj.activeInHierarchy)
			{
				return 0f;
			}
			Panel_SourceBillboard billboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
			if (_iconType == CO2EffectBehaviour.EIconType.CITY_ICON)
			{
				return billboard.GetSourceIcon(_iconId).IconAlpha;
			}
			HarborIcon harborIcon = billboard.GetHarborIconDictionary()[_iconId];
			return harborIcon.needToShow && harborIcon.gameObject.activeInHierarchy ? 1f : 0f;
		}

		public void UpdateCloudVFXAlpha(float alpha)
		{
			cloudCanvasGroup.alpha = alpha;
		}

		public void TrunOnOffCO2Button(bool on)
		{
			co2Button.SetActive(on);
		}

		public void PlayBubbleExplosionVFX(bool play)
		{
			bubbleExplosionVFX.SetActive(false);
			bubbleExplosionVFX.SetActive(play);
		}

		// the collect button: only a full cloud is collected
		public void OnClickVFX()
		{
			if (!IsBubbleCloudOn)
			{
				return;
			}
			StartCanCollectGameTime = -1;
			if (onClickCO2Vfx != null)
			{
				onClickCO2Vfx();
			}
		}
	}
}
