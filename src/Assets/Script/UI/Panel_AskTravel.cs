/*
 * Travel prompt for TravelManager.NextBlock. On show it places a container in the screen quadrant
 * of the block, shows the block's landscape name, and lists fuel, health and jeep costs coloured
 * by affordability. Every frame it moves a marker (SubControl) onto the block's screen position,
 * scales it with the camera's zoom, and hides it when the block faces away from the camera.
 * NextBlock must stay set while the panel is visible, since Update reads it each frame.
 */
using UnityEngine;

using Assets.Script.Manager;
using Assets.Script.Data;
using Assets.Script.Skill;
using Assets.Script.Localization;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using DataTrack;
using UnityEngine.UI;
using Assets.Script.Cameras;

namespace Assets.Script.UI
{
    public class Panel_AskTravel : UIPanelBase
    {
        public Vector3 LeftBottomPos;
        public Vector3 RightBottomPos;
        public Vector3 LeftTopPos;
        public Vector3 RightTopPos;

        public Material MatGrey;
        public CanvasGroup SubControl;
		public Transform Container;

        public Text Text_Block_Type;
        public Text Text_ResCost_Fuel;
        public Text Text_ResCost_Health;
        public Text Text_ResCost_Jeep;
        public Button Button_Confirm;

        /// <summary>
        /// Reset to true before the three ShowCost calls; any cost the player cannot pay clears it.
        /// </summary>
        private bool m_bIsResEnough;

        public override UIPanelType GetPanelType() { return UIPanelType.AskTravel; }
        public override UITimeType GetTimeType() { return UITimeType.StopGame; }

        public override void OnShowPanel()
        {
            Refresh();
        }

        public void Refresh()
        {
            Debug.LogWarning("AskTravel: Refresh");
            Block block = TravelManager.Instance.NextBlock;

            //set position
            Vector3 v = CameraControl.Instance.targetCamera.WorldToViewportPoint(block.transform.position);

            Debug.LogWarning("AskTravel: " + v);
            // Viewport x below 0.5 means left, y above 0.5 means top, e.g. (0.3, 0.8) selects
            // LeftTopPos.
            if (v.x < 0.5f)
            {
                if (v.y > 0.5f)
                {
                    Container.localPosition = LeftTopPos;
                }
                else
                {
                    Container.localPosition = LeftBottomPos;
                }
            }
            else
            {
                if (v.y > 0.5f)
                {
                    Container.localPosition = RightTopPos;
                }
                else
                {
                    Container.localPosition = RightBottomPos;
                }
            }
            Debug.LogWarning("AskTravel: PosSetOver");
            //show landscape
            ELandscapeType eLandscapeType = block.GetBlockLandscapeType();
            // Landscapes without an entry in LandscapeTextSetting hide the label instead of
            // showing stale text.
            if (WorldManager.Instance.LandscapeTextSetting.ContainsKey(eLandscapeType))
            {
                Text_Block_Type.gameObject.SetActive(true);
                Text_Block_Type.text = WorldManager.Instance.LandscapeTextSetting[eLandscapeType];
            }
            else
            {
                Text_Block_Type.gameObject.SetActive(false);
            }

            //cost
            m_bIsResEnough = true;
            LastSurvivorBlockAttr sd = StaticDataManager.Instance.Get<LastSurvivorBlockAttr>(block.blockId);
            // Each cost is the base cost times a reduction modifier, floored, e.g. 10 * 0.75 = 7.5
            // becomes 7. Fuel reads the modifier and resource value stored under
            // ELogicResType.eStart.
            ShowCost(Text_ResCost_Fuel, Mathf.FloorToInt(sd.ResCost_Fuel * InventoryManager.Instance.ReduceModifier[ELogicResType.eStart]), ELogicResType.eStart);
            ShowCost(Text_ResCost_Health, Mathf.FloorToInt(sd.ResCost_Health * InventoryManager.Instance.ReduceModifier[ELogicResType.Health]), ELogicResType.Health);
            ShowCost(Text_ResCost_Jeep, Mathf.FloorToInt(sd.ResCost_Jeep * InventoryManager.Instance.ReduceModifier[ELogicResType.Jeep]), ELogicResType.Jeep);

            Realize();
        }

        void ShowCost(Text text, int nCost, ELogicResType eResType)
        {
            // A cost counts as affordable only when strictly below the current amount, so a cost
            // of 5 with exactly 5 held shows the lack colour.
            bool bIsEnough = nCost < LogicResManager.Instance.GetCurResourceValue(eResType);
            text.text = "-" + nCost.ToString();
            text.color = bIsEnough ? ExploreSelectOption.ResEnoughColor : ExploreSelectOption.ResLackColor;
            if (!bIsEnough)
            {
                m_bIsResEnough = false;
            }
        }

        public override void OnHidePanel()
        {
        }

        /// <summary>
        /// Realize runs every frame so the marker follows camera moves and zoom.
        /// </summary>
        void Update()
        {
            Realize();
        }

        void Realize()
        {
            Vector3 screenLocation = CameraControl.Instance.targetCamera.WorldToScreenPoint(TravelManager.Instance.NextBlock.transform.position);

            Vector3 worldLocation;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(GetComponent<RectTransform>(), screenLocation, UIManager.Instance.UICamera, out worldLocation);

            SubControl.transform.position = worldLocation;

            // With t = (fov - MinSize) / (MaxSize - MinSize), the scale is 1 - t/2: 1 at MinSize,
            // 0.5 at MaxSize, and 0.75 halfway between.
            float fTemp = -(CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 2f + 1f;
            SubControl.transform.localScale = new Vector3(fTemp, fTemp, 1);

            // Both points are taken into camera-local space. The angle between centre-to-block and
            // centre-to-camera is measured, and at 80 degrees or more the block is near or past
            // the visible horizon, so the marker is hidden.
            Vector3 localpos = TravelManager.Instance.NextBlock.transform.position;
            Vector3 orginTocurrentPos = CameraControl.Instance.targetCamera.transform.InverseTransformPoint(localpos);
            Vector3 orginToEarthCenter = CameraControl.Instance.targetCamera.transform.InverseTransformPoint(CameraControl.Instance.EarthCenterPosition);

            Vector3 earthCenterToCurrentPos = orginTocurrentPos - orginToEarthCenter;
            Vector3 earthCenterToCameraPos = -orginToEarthCenter;

            if (Vector3.Angle(earthCenterToCurrentPos, earthCenterToCameraPos) >= 80)
            {

                SubControl.gameObject.SetActive(false);
            }
            else
            {

                SubControl.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Confirmation is handed to TravelManager.ConfirmTravelBlock; this method does not close
        /// the panel itself.
        /// </summary>
        public void OnClickConfirm()
        {
            TravelManager.Instance.ConfirmTravelBlock();
            SoundManager.PlaySFX("ui_general_click");
        }
    }
}
