/*
 * Scenario rules where winning means finishing every objective. Losing happens only after IsGiveUp
 * is set from elsewhere. Both outcomes use their own result texts.
 */
using Assets.Script.Localization;
using UnityEngine;
using Assets.ServiceSocial;
using Assets.Script.UI;

namespace Assets.Script.Manager
{
    public class WinLoseManager_Scenario6 : WinLoseManager
    {
		public bool IsGiveUp = false;
		bool isWin;
		bool isLose;

        /// <summary>
        /// Because win is tested first, giving up has no effect once all objectives are finished.
        /// </summary>
        protected override bool _CheckLose()
        {
            return IsGiveUp;
        }

        protected override bool _CheckWin()
        {
            return ObjectiveManager.Instance.IsAllObjectiveFinished();
        }
        public override string GetWinLoseDescription()
        {
            if (IsWin)
            {
                return LocalizationManager.Instance.GetText("LOC_Scenario6_Resultpage_Win");
            }
            return LocalizationManager.Instance.GetText("LOC_Scenario6_Resultpage_Losing");
        }
    }
}
