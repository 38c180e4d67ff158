/*
 * Shows the red planet purchase screen. One frame after showing, it blocks input with ClickAvoid
 * and initializes the IAP manager, then builds one button per configured shop item with its
 * localized description, store price and icon. While ClickAvoid is active, an animated dot string
 * runs; the overlay is hidden when setup or a purchase finishes. Update also pumps the IAP manager
 * and refreshes the red planet count every frame. Back returns to the panel stored in
 * PreviousPanelType, and hiding destroys this panel through UIGeneralManager.
 */
using Assets.Script;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    public class Panel_RedPlanet_Shop : UIPanelBase
    {
        /// <summary>
        /// Set before opening; both Back and a failed IAP setup reopen this panel type.
        /// </summary>
        public static UIPanelType PreviousPanelType;

        public GameObject ItemSample;
        public GridLayoutGroup Grid;
        public Text CurrentRPNumber;
        public GameObject ClickAvoid; // To avoid Double Clicks
        public Text text_progress;

        /// <summary>
        /// Cycles 0–3 through the progress dot frames, while count holds the realtime of the last
        /// frame change.
        /// </summary>
        private int index = 0;
        private float count;

        private bool m_bFirstFrame = false;
        private bool m_bFirstShow = true;
        /// <summary>
        /// Logged as the Entrance value each time the shop opens with IAP ready.
        /// </summary>
        public static Entrance entrance = Entrance.NONE;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.RedPlanetShop;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        #region Panel show/hide logic

        public override void OnShowPanel()
        {
            CurrentRPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
            // Defers IAP setup to the next Update.
            m_bFirstFrame = true;
        }

        private void OnIAPInitialized(bool bSuccess)
        {
            // On failed setup, closes the shop and reopens the previous panel without building any
            // items.
            if (!bSuccess)
            {
                UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
                UIGeneralManager.Instance.ShowPanel(PreviousPanelType, true);
                return;
            }

            Dictionary<string, object> dicExtraInfor = new Dictionary<string, object>();
            dicExtraInfor.Add("Entrance", entrance.ToString());
            DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.Shop, dicExtraInfor);

            foreach (var item in Singleton<RedPlanetShopConfig>.Instance.AllData)
            {
                RedPlanetShopItem itemSO = item.Value;
                GameObject obj = GameObject.Instantiate(ItemSample);
                obj.SetActive(true);
                // Parents the item under the grid so the layout group places it; scale and
                // position are reset after reparenting.
                obj.transform.parent = Grid.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;

                // Each button passes its own item's product id to OnClickProduct.
                obj.GetComponent<Button>().onClick.AddListener(() => { this.OnClickProduct(itemSO.Red_Planet_Product_ID); });

                Text description = obj.transform.FindChild("Text_description").GetComponent<Text>();
                Text price = obj.transform.FindChild("Text_price").GetComponent<Text>();
                Image icon = obj.transform.FindChild("icon_token").GetComponent<Image>();

                string desText = LocalizationManager.Instance.GetText("LOC_IAP_Purchase_Page_Object");
                description.text = string.Format(desText, itemSO.Red_Planet_Number);

                // The price text comes from store metadata looked up by the config key, so it is
                // shown in the player's local currency format.
                ProductMetadata productMetaData = Singleton<IAPMgr>.Instance.GetProductMetadata(item.Key);
                price.text = productMetaData.localizedPriceString;

                icon.sprite = Resources.Load<Sprite>("UI_Image/Page_IAP/" + itemSO.Picture);
            }

            ClickAvoid.SetActive(false);
        }

        private void Update()
        {
            if (m_bFirstFrame)
            {
                ClickAvoid.SetActive(true);
                Singleton<IAPMgr>.Instance.Initialize(OnIAPInitialized);
                m_bFirstFrame = false;
            }

            // Uses realtimeSinceStartup, so the dots advance every half second even when game time
            // is paused. For example, index 3 shows four dots and then wraps to 0.
            if (ClickAvoid.activeSelf && Time.realtimeSinceStartup - count > 0.5f)
            {
                count = Time.realtimeSinceStartup;

                switch (index)
                {
                    case 0:
                        text_progress.text = ".";
                        break;
                    case 1:
                        text_progress.text = "..";
                        break;
                    case 2:
                        text_progress.text = "...";
                        break;
                    case 3:
                        text_progress.text = "....";
                        break;
                    default:
                        break;
                }

                index = (index + 1) % 4;
            }
            
            Singleton<IAPMgr>.Instance.Update();

            CurrentRPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
        }

        public void OnClickBack()
        {
			SoundManager.PlaySFX ("ui_click_cancel");
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
            UIGeneralManager.Instance.ShowPanel(PreviousPanelType, true);
        }

        public void OnClickProduct(string strProductId)
        {
            // Blocks further clicks until OnBuyResult reports back.
            ClickAvoid.SetActive(true);

            Singleton<IAPMgr>.Instance.Buy(strProductId, OnBuyResult);
        }

        public void OnBuyResult(string strProductId, string errorCode, PurchaseEventArgs e)
        {
            ClickAvoid.SetActive(false);

            // A null or empty errorCode counts as success and refreshes the count at once.
            if(string.IsNullOrEmpty(errorCode))
                CurrentRPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
        }

        public override void OnHidePanel()
        {
            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }
        #endregion
    }
}
