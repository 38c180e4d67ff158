/*
 * Grants dark-force currency through IncreaseDFP on each period update, scaled by the world's
 * temperature change, and on game phase changes. Entering Phase2 grants its amount at once, while
 * Phase3 and Phase4 store their amount, play a HUD coin effect and shake the camera, then grant
 * the amount when the effect's callback fires.
 */
using UnityEngine;


using Assets.Script;
using Assets.Script.UI;
using Assets.Script.Data;
using Assets.Script.Cameras;


namespace Assets.Script.Manager
{
    public class DarkForceManager_Scenario2 : DarkForceManager
    {
        /// <summary>
        /// Holds the pending phase amount between starting the coin effect and its completion
        /// callback.
        /// </summary>
        private float m_fIncreaseCurrency;

        public DarkForceManager_Scenario2()
        {
        }

        public override void OnUpdatePerPeriod()
        {
            base.OnUpdatePerPeriod();

            // 增加相應度數的黑暗之氣
            float fDelta = WorldManager.Instance.GetDeltaTemperature();
            float fCPT = WorldManager.Instance.GlobalTable.CurrencyPerDegree;
            // For example, a delta of 2 degrees at 5 per degree yields 10.
            float fCurrency = fDelta * fCPT;
            IncreaseDFP(fCurrency);
        }

        protected override void OnGamePhaseChange(object sender, GamePhaseChangeEventArgs args)
        {
            Panel_InGameHUD stHUDPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;

            switch (args.current)
            {
                // 進入階段二
                case GamePhase.Phase2:
                    IncreaseDFP(WorldManager.Instance.GlobalTable.EnterP2Currency);
                    break;
                // 進入階段三
                case GamePhase.Phase3:
                    // Stored rather than granted here, so the grant waits until the coin effect
                    // ends.
                    m_fIncreaseCurrency = WorldManager.Instance.GlobalTable.EnterP3Currency;
                    stHUDPanel.PlayPhaseChangeCoinEffect(1, OnPhaseChangeEffectOver);
                    CameraControl.Instance.ShakeScreen(true);
                    break;
                // 進入階段四
                case GamePhase.Phase4:
                    m_fIncreaseCurrency = WorldManager.Instance.GlobalTable.EnterP4Currency;
                    stHUDPanel.PlayPhaseChangeCoinEffect(2, OnPhaseChangeEffectOver);
                    CameraControl.Instance.ShakeScreen(true);
                    break;
                default:
                    break;
            }
        }

        private void OnPhaseChangeEffectOver()
        {
            // Reads the field at callback time, so a later phase change that overwrites it first
            // changes the amount granted.
            IncreaseDFP(m_fIncreaseCurrency);
        }
    }
}
