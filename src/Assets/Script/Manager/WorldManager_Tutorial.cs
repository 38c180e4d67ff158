/*
 * Adapts the world manager for the tutorial by limiting what counts and shows to the regions in
 * unlockRegions. Initialize creates the lock-object map before base setup, and Reset clears it
 * before the base reset. World health sums only unlocked regions, and source icons show only for
 * sources in unlocked regions. Region selection ignores locked regions. Before a start region is
 * chosen, selecting one raycasts under the mouse to place start-region info and a confirm panel
 * and fogs other regions, while deselecting hides them. PopupBubbleOnPhaseChange refreshes bubbles
 * on listed cities when the phase matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Cameras;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.UI;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Manager
{
    public class WorldManager_Tutorial : WorldManager
    {
        public GameObject lockAnimPrefab;
        /// <summary>
        /// Keyed by region id; it stays null until Initialize runs, and Reset clears it, so
        /// Initialize must come first.
        /// </summary>
        public Dictionary<int, GameObject> lockObjectDictionary;

        /// <summary>
        /// City ids whose bubbles PopupBubbleOnPhaseChange refreshes with phaseChangeBubbleToken;
        /// this class only reads the list and does not fill it.
        /// </summary>
        public List<int> phaseChangeBubbleCityList;
        public int phaseChangeBubbleToken;

        #region basic workflow
        public WorldManager_Tutorial() { }

        /// <summary>
        /// The setter discards writes, so the count always reads the backing field.
        /// </summary>
        public override int PopulationGrowthTimes
        {
            get { return _PopulationGrowthTimes; }
            set { }
        }

        public override void Initialize()
        {
            lockObjectDictionary = new Dictionary<int, GameObject>();
            base.Initialize();
        }

        public override void Reset()
        {
            lockObjectDictionary.Clear();
            base.Reset();
        }

        /// <summary>
        /// Each unlocked region's health is truncated before it is added. Example: 40.6 and 30.9
        /// give 40 + 30 = 70, and locked regions add nothing.
        /// </summary>
        public override int GetWorldHealthPoint()
        {
            int hp = 0;
            foreach (var pair in m_regionDictionary)
            {
                if (unlockRegions.Contains(pair.Value.regionId))
                {
                    hp += (int)pair.Value.RegionHealthPoint;
                }
            }

            return hp;
        }

        //---tutorial only
        public override bool IsMedialSkillUnlockAtBegin()
        {
            return false;
        }

        public override bool ShouldDisplaySourceIcon(int sourceId)
        {
            bool value = true;
            // The icon shows only when the source's region is in unlockRegions.
            int belongRegionId = GetSourceNode(sourceId).GetBelongRegionId();
            if (!unlockRegions.Contains(belongRegionId))
                value = false;

            return value;
        }

        public override void SetCurrentSelectRegion(int index)
        {
            EventManager.Instance.DispatchEvent(new ClickOnWorldEventArgs(index));

            // The mask holds just the MapRegion layer bit, so the raycast below can hit only
            // region colliders.
            Ray ray = CameraControl.Instance.targetCamera.ScreenPointToRay(Input.mousePosition);
            LayerMask mask = 1 << LayerMask.NameToLayer("MapRegion");

            // A click on a locked region returns before anything changes, while -1 (deselect)
            // always passes.
            if (index != -1 && unlockRegions != null && !unlockRegions.Contains(index)) return;//Current not unlocked or region choosed yet
            RaycastHit hit;
            if (!StartRegionChoosed)
            {
                if (index != -1)
                {
                    string regionCapitalName = "LOC_Region_Capital_00" + index;
                    string regionHint = "LOC_UI_Region_FirstHint_00" + index;
                    string startRegionConfirmButtonText = "LOC_Tutorial_ConfirmButton_StartRegion";
                    string capText = LocalizationManager.Instance.GetText(regionCapitalName);
                    string hintText = LocalizationManager.Instance.GetText(regionHint);
                    string confirmText = LocalizationManager.Instance.GetText(startRegionConfirmButtonText);

                    // "D2" pads the index to two digits, for example 3 becomes "03".
                    string a = LocalizationManager.Instance.GetText("LOC_UI_Currency_Retrieving_Speed_Title") + LocalizationManager.Instance.GetText("LOC_UI_Currency_Retrieving_Speed_" + index.ToString("D2"));
                    string b = LocalizationManager.Instance.GetText("LOC_UI_Carbon_Emission_Limitation_Title") + LocalizationManager.Instance.GetText("LOC_UI_Carbon_Emission_Limitation_" + index.ToString("D2"));
                    string allHintText = a + "\n" + b;

                    var region = m_regionDictionary[index];

                    float co2 = 0f, awareness = 0f, money = 0f;
                    // Fills co2, awareness and money by ref with the region's first-skill
                    // percentages.
                    region.GetFirstSkillPercentage(ref co2, ref awareness, ref money);

                    var regionData = StaticDataManager.Instance.Get<RegionTableStatic>(index);
                    string regionCarbonText = LocalizationManager.Instance.GetText(regionData.LocCarbonoverview);
                    string regionAwarenessText = LocalizationManager.Instance.GetText(regionData.LocAwarenessoverview);
                    string regionProfitText = LocalizationManager.Instance.GetText(regionData.LocProfitoverview);

                    // The start-region UI appears only when the mouse ray hits a region collider;
                    // otherwise it is left as it was, but the selection below still updates.
                    if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask))
                    {
                        Panel_InGameHUD panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                        panelInGameHUD.startRegionObj.gameObject.SetActive(true);
                        panelInGameHUD.SetStartRegionInfo(hit.point, capText, hintText, regionCarbonText, regionAwarenessText, regionProfitText, co2, awareness, money, allHintText, confirmText);

                        Panel_StartRegionButton panelStartRegionButton = UIManager.Instance.ShowPanel(UIPanelType.Start_Region, true, false) as Panel_StartRegionButton;
                        panelStartRegionButton.SetPosition(hit.point);

                        //for hide other regions
                        _ShowFogForStartRegion(index);
                    }
                }
                else
                {
                    Panel_InGameHUD panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                    if (panelInGameHUD != null)
                        panelInGameHUD.startRegionObj.gameObject.SetActive(false);
                    UIManager.Instance.ShowPanel(UIPanelType.Start_Region, false, false);

                    //for revert fog
                    _ShowHideFogMask(false);
                }
            }
            // Selecting the current region again stops after the start-region handling, so
            // boundary effects and the HUD refresh only when the selection changes.
            if (_currentSelectRegion == index) // Not *RE*
                return;
            _UpdateBoundaryVisualEffects(index);

            _currentSelectRegion = index;

            if (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD != null)
                (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD).DisplayRegionInform(index);
        }
        #endregion

        /// <summary>
        /// Drops the region's lock object entry if there is one; unknown ids are ignored.
        /// </summary>
        private void _OnAutoDestroyLockObj(int regionId)
        {
            if (lockObjectDictionary.ContainsKey(regionId))
            {
                lockObjectDictionary.Remove(regionId);
            }
        }

        /// <summary>
        /// Overridden with an empty body, so no coin is handled for the first skill here.
        /// </summary>
        public override void DealWithCoinForFirstSkill(int regionId)
        {
        }

        public override void ManuallyCreateBubble(int cityId, int token)
        {
            base.ManuallyCreateBubble(cityId, token);
        }

        /// <summary>
        /// Does nothing unless the current phase equals targetPhase; then every listed city's
        /// bubble is refreshed with the same token.
        /// </summary>
        public void PopupBubbleOnPhaseChange(GamePhase targetPhase)
        {
            if (CurrentGamePhase == targetPhase)
            {
                for (int i = 0; i < phaseChangeBubbleCityList.Count; ++i)
                {
                    int cityId = phaseChangeBubbleCityList[i];
                    var node = GetSourceNode(cityId);
                    node.CO2EffectBehaviour.OnUpdateBubbleCloud(phaseChangeBubbleToken);
                }
            }
        }
    }
}
