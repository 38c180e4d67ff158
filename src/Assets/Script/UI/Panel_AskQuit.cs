/*
 * Quit-confirmation popup. Cancel hides the panel; confirm calls Application.Quit, which ends a
 * built player but is ignored in the Unity editor.
 */
using UnityEngine;

using Assets.Script.Cameras;

namespace Assets.Script.UI
{
    public class Panel_AskQuit : UIPanelBase
    {
        public override UIPanelType GetPanelType() { return UIPanelType.AskQuit; }
        public override UITimeType GetTimeType() { return UITimeType.Keep; }

        /// <summary>
        /// The canvas uses CameraControl's popup camera and the PopupUI layer when that controller
        /// exists, otherwise the general UI camera and the UI layer.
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
            UIGeneralManager.Instance.ShowPanel(UIPanelType.AskQuit, false, false);
        }
        public void OnClickConfirm()
        {
            Application.Quit();
        }
    }
}
