/*
 * Popup asking the player to accept a graphics-quality change. Either button first closes the
 * panel, then tells FPSChecker to confirm or cancel the tuning.
 */
using UnityEngine;

using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.UI
{
    public class Panel_AskQuality : UIPanelBase
    {
        public override UIPanelType GetPanelType() { return UIPanelType.AskQuality; }
        public override UITimeType GetTimeType() { return UITimeType.Keep; }

        /// <summary>
        /// When a CameraControl exists, the canvas uses its popup camera and the PopupUI layer;
        /// otherwise it falls back to the general UI camera and the UI layer.
        /// </summary>
        public override void OnShowPanel()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (null != CameraControl.Instance) {
                canvas.worldCamera = CameraControl.Instance.popupCamera;
                gameObject.layer = LayerMask.NameToLayer("PopupUI");
            } else {
                canvas.worldCamera = UIGeneralManager.Instance.UICamera;
                gameObject.layer = LayerMask.NameToLayer("UI");
            }
        }
        public override void OnHidePanel() { }

        public void OnClickCancel()
        {
            UIGeneralManager.Instance.ShowPanel(UIPanelType.AskQuality, false, false);
            FPSChecker.Instance.CancelTuneQuality();
        }
        public void OnClickConfirm()
        {
            UIGeneralManager.Instance.ShowPanel(UIPanelType.AskQuality, false, false);
            FPSChecker.Instance.ConfirmTuneQuality();
        }
    }
}
