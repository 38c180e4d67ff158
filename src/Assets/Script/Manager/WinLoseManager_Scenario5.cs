/*
 * Scenario rules in which the player wins by reaching WinDarkForcePoints dark-force points. The
 * player loses either under the inherited research condition or when every region is destroyed.
 * LoseBecauseDestroyCity records which loss occurred, so the result text can name the cause.
 */
using Assets.Script.Localization;
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.ServiceSocial;
using Assets.Script.UI;

namespace Assets.Script.Manager
{
    public class WinLoseManager_Scenario5 : WinLoseManager
    {
		public bool LoseBecauseDestroyCity = false;
        [SerializeField]
        public int WinDarkForcePoints = 5000;

        public override int GetDFP()
        {
            return WinDarkForcePoints;
        }
        public override string GetWinLoseDescription()
        {
            if (IsWin)
            {
                return LocalizationManager.Instance.GetText("LOC_ResultPage_Content_Win_Scenario4");
            }
            else
            {
                return LocalizationManager.Instance.GetText(LoseBecauseDestroyCity ? "LOC_ResultPage_Content_Lose_Scenario4_2" : "LOC_ResultPage_Content_Lose_Scenario4_1");
            }
        }

		/// <summary>
		/// The inherited research loss is checked first and clears the flag. Only otherwise does an
		/// all-regions-destroyed world set it.
		/// </summary>
		protected override bool _CheckLose()
		{
			if (base._CheckLose())
			{
				LoseBecauseDestroyCity = false;
				return true;
			}
			bool isLose = true;
			foreach (Data.Region region in WorldManager.Instance.GetRegionDictionary().Values)
			{
				if (!region.GetRegionDestroyed())
				{
					isLose = false;
					break;
				}
			}
			if(isLose)
			{
				LoseBecauseDestroyCity = true;
			}
			return isLose;
		}

        protected override bool _CheckWin()
        {
            if (DarkForceManager.Instance.DarkForcePoints >= WinDarkForcePoints)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
