/*
 * Watches the frame rate and, while high quality is on, opens a quality prompt panel when frames
 * stay below a configured rate for longer than a configured time. Nothing happens until Init runs.
 * Cancelling the prompt stores today's date and saves it, which stops prompts until the date
 * changes. Confirming the prompt flips the quality setting and refreshes the shader LOD.
 */
using System;
using UnityEngine;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using Object	= UnityEngine.Object;

namespace Assets.Script.Manager
{
	public class FPSChecker : Singleton<FPSChecker>
	{

		private	bool	m_bInited;
		private float	m_fFpsCritical;
		private float	m_fFpsCriticalDuration;

		private float	m_fLowFpsDuration;

		private bool	m_bIsAsking;
		private DateTime	m_LastCancelTime;


		/**
		 * Construct
		 */
		public FPSChecker()
		{

		}


		public void Init()
		{
			m_bInited = true;

			// An unparsable value leaves 0, and with a threshold of 0 no frame counts as slow.
			float.TryParse(Singleton<GlobalValueConfig>.Instance.GetValue("FpsCritical"), out m_fFpsCritical);
			float.TryParse(Singleton<GlobalValueConfig>.Instance.GetValue("FpsCriticalDuration"), out m_fFpsCriticalDuration);
			m_LastCancelTime = new DateTime(Singleton<GlobalSettings>.Instance.CancelTuneQualityDate);
		}


		public void Update()
		{
			if(!m_bInited)
			{
				return;
			}

			DateTime	nowTime	= DateTime.Now;
			// Only the calendar date is compared, so a cancel mutes prompts for the rest of that
			// local day.
			if(m_LastCancelTime.Year == nowTime.Year && m_LastCancelTime.Month == nowTime.Month && m_LastCancelTime.Day == nowTime.Day)
			{
				return;
			}

			if(!Singleton<GlobalSettings>.Instance.IsUseHighQuality)
			{
				return;
			}


			if(m_bIsAsking)
			{
				return;
			}


			float	fFps = 1f / Time.deltaTime;
			if(fFps >= m_fFpsCritical)
			{
				m_fLowFpsDuration = 0f;
			}
			else
			{
				// For example, with a duration of 3, sixty frames of 0.05 s add up to 3.0, and the
				// next slow frame triggers the prompt. Any fast frame resets the total.
				m_fLowFpsDuration += Time.deltaTime;
			}


			if(m_fLowFpsDuration > m_fFpsCriticalDuration)
			{
				UIGeneralManager.Instance.ShowPanel(UIPanelType.AskQuality, true);
				m_bIsAsking = true;
			}
		}


		public void CancelTuneQuality()
		{
			m_bIsAsking = false;
			m_LastCancelTime = DateTime.Now;
			Singleton<GlobalSettings>.Instance.CancelTuneQualityDate = m_LastCancelTime.Ticks;
			Singleton<SaveLoad.SaveLoadManager>.Instance.Save((true));
		}


		public void ConfirmTuneQuality()
		{
			m_bIsAsking = false;
			Singleton<GlobalSettings>.Instance.IsUseHighQuality = !Singleton<GlobalSettings>.Instance.IsUseHighQuality;
			ApplicationMgr.Instance.RefreshShaderLOD();
		}
	}
}
