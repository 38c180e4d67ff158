/*
 * Creates and maintains world-space billboard icons for source nodes, harbors, Leo characters and
 * each region's government and requirement entries. OnShowPanel builds the icons from WorldManager
 * and CharacterManager data, or re-initializes existing source icons, and syncs their canvases.
 * Update then refreshes them each frame unless the panel is hidden. It toggles visibility and
 * moves any icon whose popup container is open under ButtonContainer, returning it to its layer
 * container otherwise. It also records which visible source icons overlap on screen. The
 * hide/show, disaster-select and destroy methods share the `_IsIconHide` flag and the same icon
 * collections.
 */
using System.Collections.Generic;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.UI
{
    /// <summary>
    /// Panel that owns every billboard icon; icons are instantiated from the prefab fields below
    /// and parented under the container fields, which must all be assigned before OnShowPanel runs.
    /// </summary>
    public class Panel_SourceBillboard : UIPanelBase
    {
        public LeoIcon LeoIconPrefab;
        public HarborIcon HarborIconPrefab;
        public SourceIcon SourceIconPrefab;
        public GovernmentIcon GovernmentIconPrefab;
        public RequirementIcon RequirementIconPrefab;
        public GameObject RegionContainer;
        public GameObject SourceContainer;
        public GameObject HaborContainer;
        public GameObject LeoContainer;
        public GameObject ButtonContainer;
        public GameObject CO2VFXContainer;
        public GameObject BlockIndicatorContainer;
        private RequirementIcon requirementIcon;

        /// <summary>
        /// Keyed by SourceNode.m_sourceId. When it is empty, OnShowPanel rebuilds all source,
        /// government and requirement icons, and Update does nothing.
        /// </summary>
        protected Dictionary<int, SourceIcon> _SourceIconDictionary = new Dictionary<int, SourceIcon>();
        /// <summary>
        /// Keyed by regionId, with one entry per region in WorldManager's region dictionary; filled
        /// in the same pass as the requirement icons.
        /// </summary>
        protected Dictionary<int, GovernmentIcon> _governmentIconDic = new Dictionary<int, GovernmentIcon>();
        protected Dictionary<int, RequirementIcon> _requirementIconDic = new Dictionary<int, RequirementIcon>();
        /// <summary>
        /// Holds one icon per Leo in CharacterManager.LeoList at first show, plus any appended
        /// later by CreateNewLeoIcon.
        /// </summary>
        protected List<LeoIcon> leoIcons = new List<LeoIcon>();
        /// <summary>
        /// Keyed by harbor Id; Update looks each key up in WorldManager.harborDatas, so every key
        /// must also exist there.
        /// </summary>
        protected Dictionary<int, HarborIcon> harborIcons = new Dictionary<int, HarborIcon>();

        /// <summary>
        /// Cleared each Update and refilled with the visible source icons whose bounds intersect at
        /// least one other visible icon.
        /// </summary>
        private List<SourceIcon> _sortedIcons = new List<SourceIcon>(37);
        /// <summary>
        /// Orders source icons by ascending displayIndex.
        /// </summary>
        private SourceIconComparer _sourceIconComparer = new SourceIconComparer();
        /// <summary>
        /// Source icons that are to be shown this frame, each with bounds freshly computed in
        /// Update.
        /// </summary>
        private List<SourceIcon> _visibleIcons = new List<SourceIcon>(37);

        /// <summary>
        /// Set by HideSourceIcon and cleared by ShowSourceIcon and OnShowPanel; while it is true,
        /// Update skips all icon work.
        /// </summary>
        protected bool _IsIconHide;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_SourceBillboard;
        }

        /// <summary>
        /// Returning Normal means the state switch in OnShowPanel matches no case and OnHidePanel
        /// leaves game time alone; a subclass returning another type changes both.
        /// </summary>
        public override UITimeType GetTimeType()
        {
            return UITimeType.Normal;
        }

        private void FixedUpdate()
        {

        }

        /// <summary>
        /// Runs once per frame in a fixed order: source icons, harbors, Leo icons, region icons,
        /// then overlap detection over the source icons collected along the way.
        /// </summary>
        private void Update()
        {
            // Before the first OnShowPanel fills the dictionary, this return also skips the
            // harbor, Leo and region updates below.
            if (_SourceIconDictionary == null || _SourceIconDictionary.Count == 0)
            {
                return;
            }

            if (_IsIconHide)
            {
                return;
            }

            _visibleIcons.Clear();
            _sortedIcons.Clear();
            foreach (SourceIcon sourceIcon in _SourceIconDictionary.Values)
            {
                // needToShow is read only after this call, so whatever the icon updates this frame
                // is what the checks below see.
                sourceIcon.UpdateSourceIcon();

                // Until a start region is chosen, icons outside the selected region have their
                // world sprite turned off and needToShow cleared, so the next block hides their
                // canvas.
                if (!WorldManager.Instance.StartRegionChoosed)
                {
                    if (WorldManager.Instance.GetCurrentSelectRegion() !=
                        sourceIcon.source.BelongedRegion.regionId)
                    {
                        sourceIcon.SourceSprite.gameObject.SetActive(false);
                        sourceIcon.needToShow = false;
                    }
                }

                // An icon marked to show but with none of its three containers active has nothing
                // to draw, so it is treated as hidden.
                if (sourceIcon.needToShow &&
                    (!sourceIcon.buttonContainer2.activeSelf
                     && !sourceIcon.buttonContainer.activeSelf && !sourceIcon.iconContainer.activeSelf))
                {
                    sourceIcon.needToShow = false;
                }


                // The canvas is shown only when WorldManager also allows the source and is hidden
                // when the flag is false; when flag and canvas agree, nothing changes.
                if (sourceIcon.needToShow && !sourceIcon.IsIconCanvasVisible())
                {
                    if (WorldManager.Instance.ShouldDisplaySourceIcon(sourceIcon.source.m_sourceId))
                    {
                        sourceIcon.OnShowHideSourceIconCanvas(true);
                    }
                }
                else if (!sourceIcon.needToShow && sourceIcon.IsIconCanvasVisible())
                {
                    sourceIcon.OnShowHideSourceIconCanvas(false);
                }

                if (sourceIcon.needToShow)
                {
                    RectTransform iconRectTransform = sourceIcon.rectTransform;
                    // Bounds are taken in this panel's local space, so every source icon is
                    // compared in the same coordinate system during the overlap pass.
                    sourceIcon.bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(this.transform, iconRectTransform);
                    _visibleIcons.Add(sourceIcon);
                }

                // While a sequence runs, only the reparenting step for source icons is skipped;
                // visibility, harbor, Leo and region updates still happen.
                if (WorldManager.Instance.IsSequenceStart)
                {
                    continue;
                }

                // An icon with an open button, cop or city container moves under ButtonContainer;
                // otherwise it returns to SourceContainer. Comparing the parent first avoids
                // calling SetParent every frame.
                if (sourceIcon.gameObject.activeSelf && (sourceIcon.buttonContainer.activeSelf
                                                         || sourceIcon.copContainer.activeSelf ||
                                                         sourceIcon.cityContainer.activeSelf))
                {
                    if (sourceIcon.transform.parent != ButtonContainer.transform)
                    {
                        sourceIcon.transform.SetParent(ButtonContainer.transform);
                    }
                }
                else
                {
                    if (sourceIcon.transform.parent != this.SourceContainer.transform)
                    {
                        sourceIcon.transform.SetParent(this.SourceContainer.transform);
                    }
                }
            }

            foreach (HarborIcon harborIcon in harborIcons.Values)
            {
                // An inactive harbor entry forces its icon off whatever needToShow says;
                // UpdateHarborIcon runs only for active harbors.
                if (WorldManager.Instance.harborDatas[harborIcon.id].IsActive)
                {
                    harborIcon.UpdateHarborIcon();
                    if (!harborIcon.gameObject.activeSelf && harborIcon.needToShow)
                    {
                        harborIcon.gameObject.SetActive(true);
                    }
                    else if (harborIcon.gameObject.activeSelf && !harborIcon.needToShow)
                    {
                        harborIcon.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (harborIcon.gameObject.activeSelf)
                    {
                        harborIcon.gameObject.SetActive(false);
                    }
                }

            }

            foreach (LeoIcon leoIcon in leoIcons)
            {
                leoIcon.UpdateLeoIcon();

                // Same pattern as the source icons: an open panelContainer moves a Leo icon under
                // ButtonContainer, and otherwise it returns to LeoContainer.
                if (leoIcon.gameObject.activeSelf && leoIcon.panelContainer.activeSelf)
                {
                    if (leoIcon.transform.parent != ButtonContainer.transform)
                    {
                        leoIcon.transform.SetParent(ButtonContainer.transform);
                    }
                }
                else
                {
                    if (leoIcon.transform.parent != LeoContainer.transform)
                    {
                        leoIcon.transform.SetParent(LeoContainer.transform);
                    }
                }
            }
            _UpdateWorldRequirementIcon();

            // determine which icons are overlapping

            for (int i = 0; i < _visibleIcons.Count; i++)
            {
                SourceIcon iconA = _visibleIcons[i];

                for (int j = 0; j < _visibleIcons.Count; j++)
                {
                    SourceIcon iconB = _visibleIcons[j];
                    if (iconA == iconB)
                    {
                        continue;
                    }

                    if (iconB.bounds.Intersects(iconA.bounds))
                    {
                        _sortedIcons.Add(iconA);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Virtual so a subclass can replace how region icons are refreshed. Open government or
        /// requirement popups go under ButtonContainer, and closed ones return to RegionContainer.
        /// </summary>
        protected virtual void _UpdateWorldRequirementIcon()
        {
            foreach (var governmentIcon in _governmentIconDic.Values)
            {
                governmentIcon.UpdateGAIcon();
                if (governmentIcon.gameObject.activeSelf && governmentIcon.panelContainer.activeSelf)
                {
                    if (governmentIcon.transform.parent != ButtonContainer.transform)
                    {
                        governmentIcon.transform.SetParent(ButtonContainer.transform);
                    }
                }
                else
                {
                    if (governmentIcon.transform.parent != RegionContainer.transform)
                    {
                        governmentIcon.transform.SetParent(RegionContainer.transform);
                    }
                }
            }
            foreach (var requirementIcon in _requirementIconDic.Values)
            {
                requirementIcon.UpdateRRIcon();
                if (requirementIcon.gameObject.activeSelf && requirementIcon.panelContainer.activeSelf)
                {
                    if (requirementIcon.transform.parent != ButtonContainer.transform)
                    {
                        requirementIcon.transform.SetParent(ButtonContainer.transform);
                    }
                }
                else
                {
                    if (requirementIcon.transform.parent != RegionContainer.transform)
                    {
                        requirementIcon.transform.SetParent(RegionContainer.transform);
                    }
                }
            }
        }

        public override void OnShowPanel()
        {
            // The canvas renders through the earth UI camera, which lets the icons line up with
            // the globe view.
            base.GetComponent<Canvas>().worldCamera = CameraControl.Instance.earthUICamera;

                switch (GetTimeType())
            {
                case UITimeType.StopGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
                    break;
                case UITimeType.StartGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
                    break;
                case UITimeType.EndGame:
                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                    break;
            }

            // Leo icons are created only on the first show; Leos added afterwards need
            // CreateNewLeoIcon.
            if (leoIcons.Count == 0)
            {
                for (int leoCounter = 0;
                    leoCounter < CharacterManager.Instance.LeoList.Count;
                    leoCounter++)
                {
                    var leoDisplayObj = Instantiate(LeoIconPrefab);
                    leoDisplayObj.transform.SetParent(LeoContainer.transform);

                    leoDisplayObj.LeoObj = CharacterManager.Instance.LeoList[leoCounter];
                    leoDisplayObj.billBoard = this;
                    leoDisplayObj.Initialize();
                    leoIcons.Add(leoDisplayObj);
                }
            }

            // The source dictionary being empty means either the first show or a show after
            // OnDestroyPanel cleared it. The region dictionaries are cleared too, so the Add calls
            // below do not meet keys left from an earlier build.
            if (_SourceIconDictionary == null || _SourceIconDictionary.Count == 0)
            {
                _SourceIconDictionary.Clear();
                _governmentIconDic.Clear();
                _requirementIconDic.Clear();
                // Each region gets one government and one requirement icon keyed by its regionId;
                // Dictionary.Add throws if a regionId repeats.
                foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
                {
                    GovernmentIcon temp = Instantiate(GovernmentIconPrefab);
                    temp.transform.SetParent(RegionContainer.transform);
                    temp.regionId = region.regionId;
                    temp.regionObj = null;
                    temp.Initialize();
                    temp.gameObject.name = "Government_" + temp.regionId + "_Icon";
                    _governmentIconDic.Add(region.regionId, temp);

                    RequirementIcon requirementtemp = Instantiate(RequirementIconPrefab);
                    requirementtemp.regionId = region.regionId;
                    requirementtemp.transform.SetParent(RegionContainer.transform);
                    requirementtemp.regionObj = null;
                    requirementtemp.Initialize();
                    requirementtemp.gameObject.name = "Requirement_" + requirementtemp.regionId + "_Icon";
                    _requirementIconDic.Add(region.regionId, requirementtemp);

                    // Each source node gets one icon keyed by m_sourceId; a source id shared by
                    // two regions would make Add throw.
                    foreach (SourceNode source in region.sourceNodeDictionary.Values)
                    {
                        SourceIcon sourceDisplayObj = Instantiate(SourceIconPrefab);
                        sourceDisplayObj.transform.SetParent(this.SourceContainer.transform);
                        sourceDisplayObj.SourceObj = source.gameObject;
                        sourceDisplayObj.gameObject.name = "City_" + source.m_sourceId + "_Icon";
                        _SourceIconDictionary.Add(source.m_sourceId, sourceDisplayObj);

                        // The sprite is moved out of the UI into the scene under the source
                        // object, placed ZOffset along its local Y and turned toward the earth
                        // centre. Because of this, HideSourceIcon toggles the sprite separately
                        // from the icon.
                        sourceDisplayObj.SourceSprite.transform.SetParent(sourceDisplayObj.SourceObj.transform);
                        sourceDisplayObj.SourceSprite.transform.localPosition = new Vector3(0, sourceDisplayObj.ZOffset, 0);
                        sourceDisplayObj.SourceSprite.transform.LookAt(CameraControl.Instance.EarthCenterPosition);

                        // Initialize runs only after SourceObj and the sprite placement are set.
                        sourceDisplayObj.Initialize();
                    }
                }
            }
            else
            {
                // On later shows only source icons are re-initialized; government, requirement and
                // harbor icons keep their existing state.
                foreach (KeyValuePair<int, SourceIcon> iconData in _SourceIconDictionary)
                {
                    iconData.Value.Initialize();
                }
            }

            // Syncs every source canvas with WorldManager right away instead of waiting for the
            // next Update.
            foreach (SourceIcon sourceIcon  in _SourceIconDictionary.Values)
            {
               bool candisplay = WorldManager.Instance.ShouldDisplaySourceIcon(sourceIcon.source.m_sourceId);
                sourceIcon.OnShowHideSourceIconCanvas(candisplay);
            }

            // Harbor icons are built once. The Id passed to Initialize is the same key Update uses
            // to look up harborDatas.
            if (harborIcons == null || harborIcons.Count == 0)
            {
                harborIcons = new Dictionary<int, HarborIcon>();
                foreach (var HarborData in WorldManager.Instance.harborDatas.Values)
                {
                    var harborDisplayObj = Instantiate(HarborIconPrefab);
                    harborDisplayObj.transform.SetParent(HaborContainer.transform);
                    harborDisplayObj.Initialize(HarborData.Id, HarborData.HarborObj);
                    harborIcons.Add(HarborData.Id, harborDisplayObj);
                }
            }

            // Clearing the flag lets Update resume work from the next frame.
            _IsIconHide = false;
        }

        /// <summary>
        /// Hides source icons, their world sprites and harbor icons; Leo and region icons are left
        /// as they are.
        /// </summary>
        public void HideSourceIcon()
        {
            _IsIconHide = true;
            foreach (SourceIcon sourceIcon in _SourceIconDictionary.Values)
            {
                sourceIcon.gameObject.SetActive(false);
                sourceIcon.SourceSprite.gameObject.SetActive(false);
            }

            foreach (HarborIcon harborIcon in harborIcons.Values)
            {
               harborIcon.gameObject.SetActive(false);
                  
            }
        }

        /// <summary>
        /// Reactivates every source icon, sprite and harbor icon regardless of needToShow. Update
        /// then turns off harbors that should stay hidden, and, before a start region is chosen,
        /// sprites outside the selected region.
        /// </summary>
        public void ShowSourceIcon()
        {
            _IsIconHide = false;
            foreach (SourceIcon sourceIcon in _SourceIconDictionary.Values)
            {
                sourceIcon.gameObject.SetActive(true);
                sourceIcon.SourceSprite.gameObject.SetActive(true);
            }

            foreach (HarborIcon harborIcon in harborIcons.Values)
            {
                harborIcon.gameObject.SetActive(true);

            }
        }

        /// <summary>
        /// Toggles only the source icons' GameObjects, not their world sprites. A null region does
        /// nothing, and a node id missing from the dictionary is logged and skipped.
        /// </summary>
        public void ShowHideIconInRegion(Region region, bool isShow)
        {
            if (region == null)
            {
                return;
            }

            foreach (SourceNode node in region.sourceNodeDictionary.Values)
            {
                SourceIcon icon = null;
                var success = _SourceIconDictionary.TryGetValue(node.m_sourceId, out icon);
                if (!success)
                {
                    Debug.LogWarning("Invalid source id: " + node.m_sourceId);
                    continue;
                }

                icon.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// Pauses the game and makes the billboard non-interactive for disaster targeting. Hiding
        /// ButtonContainer also hides any icon currently reparented under it, and Leo icons are
        /// dimmed to half alpha.
        /// </summary>
        public void OnDisasterSelect()
        {
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
            foreach (SourceIcon sourceIcon in _SourceIconDictionary.Values)
            {
                sourceIcon.buttonContainer.GetComponent<CanvasGroup>().interactable = false;
                sourceIcon.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }

            ButtonContainer.gameObject.SetActive(false);

            foreach (LeoIcon leoIcon in leoIcons)
            {
                leoIcon.GetComponent<CanvasGroup>().alpha = 0.5f;
                leoIcon.GetComponent<CanvasGroup>().blocksRaycasts = false;
            }

            _SetWorldRequiremtnIcon(false);
            WorldManager.Instance.HideLinkLines();
        }

        /// <summary>
        /// Virtual so a subclass can change how region icons respond to disaster selection; only
        /// CanvasGroup.interactable is set.
        /// </summary>
        protected virtual void _SetWorldRequiremtnIcon(bool value)
        {
            foreach (GovernmentIcon gIcon in _governmentIconDic.Values)
            {
                gIcon.GetComponent<CanvasGroup>().interactable = value;
            }
            foreach (RequirementIcon rrIcon in _requirementIconDic.Values)
            {
                rrIcon.GetComponent<CanvasGroup>().interactable = value;
            }
        }

        /// <summary>
        /// Reverses OnDisasterSelect but sets the game to GAME_ON rather than restoring the earlier
        /// state. It shows the current Leo instead of re-showing the link lines.
        /// </summary>
        public void OnDisasterUnselect()
        {
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            foreach (SourceIcon sourceIcon in _SourceIconDictionary.Values)
            {
                sourceIcon.buttonContainer.GetComponent<CanvasGroup>().interactable = true;
                sourceIcon.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }

            ButtonContainer.gameObject.SetActive(true);

            foreach (LeoIcon leoIcon in leoIcons)
            {
                leoIcon.GetComponent<CanvasGroup>().alpha = 1f;
                leoIcon.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }

            _SetWorldRequiremtnIcon(true);

            CharacterManager.Instance.Leo.Show();
        }

        public Dictionary<int, GovernmentIcon> GetGovernmentIconDic
        {
            get { return _governmentIconDic; }
        }
        public Dictionary<int, RequirementIcon> GetRequirementIconDic
        {
            get { return _requirementIconDic; }
        }
        public Dictionary<int, SourceIcon> GetSourceIconDic
        {
            get { return _SourceIconDictionary; }
        }

        /// <summary>
        /// Uses the indexer, so an unknown id throws KeyNotFoundException, unlike the TryGetValue
        /// lookup in ShowHideIconInRegion.
        /// </summary>
        public SourceIcon GetSourceIcon(int sourceId)
        {
            return _SourceIconDictionary[sourceId];
        }

        /// <summary>
        /// Resumes the game only for panels whose time type is StopGame, matching the pause that
        /// OnShowPanel applies for that type.
        /// </summary>
        public override void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }


        /// <summary>
        /// Source and harbor icons are destroyed at once, while Leo and region icons only get
        /// OnDestroyIcon here. Clearing the source dictionary last makes the next OnShowPanel
        /// rebuild the source and region icons, and the cleared harbor and Leo collections are
        /// rebuilt as well.
        /// </summary>
        public override void OnDestroyPanel()
        {
            if (_SourceIconDictionary.Count > 0)
            {
                foreach (SourceIcon sourceIcon in _SourceIconDictionary.Values)
                {
                    sourceIcon.OnDestroyIcon();
                    DestroyImmediate(sourceIcon.gameObject);
                }
            }

            foreach (LeoIcon leoIcon in leoIcons)
            {
                leoIcon.OnDestroyIcon();
            }

            leoIcons.Clear();

            _DestroyWorldRequirementIcon();

            foreach (HarborIcon harborIcon in harborIcons.Values)
            {
                DestroyImmediate(harborIcon.gameObject);
            }
            harborIcons.Clear();

            _SourceIconDictionary.Clear();
        }

        /// <summary>
        /// Virtual hook for the region icons; it does not empty their dictionaries, because
        /// OnShowPanel clears them before rebuilding.
        /// </summary>
        protected virtual void _DestroyWorldRequirementIcon()
        {
            foreach (GovernmentIcon gIcon in _governmentIconDic.Values)
            {
                gIcon.OnDestroyIcon();
            }
            foreach (RequirementIcon rrIcon in _requirementIconDic.Values)
            {
                rrIcon.OnDestroyIcon();
            }
        }
        public Dictionary<int, HarborIcon> GetHarborIconDictionary()
        {
            return harborIcons;
        }

        /// <summary>
        /// Source icons whose shelterVfx is inactive lose their shelter, population animation and
        /// damage effects, while sheltered ones keep them; all Leo and region icons are
        /// deactivated. Each source icon needs a direct child named damageVfxContainer, or
        /// FindChild returns null and the call fails.
        /// </summary>
        public virtual void HideIconsForGameEnd()
        {
            foreach (SourceIcon sourceIcon in _SourceIconDictionary.Values)
            {
                if (!sourceIcon.shelterVfx.activeSelf)
                {
                    sourceIcon.shelterObj.SetActive(false);
                    sourceIcon.populationAnim.gameObject.SetActive(false);
                    sourceIcon.transform.FindChild("damageVfxContainer").gameObject.SetActive(false);
                }
            }
            foreach (LeoIcon leoIcon in leoIcons)
            {
                leoIcon.gameObject.SetActive(false);
            }

            foreach (GovernmentIcon gIcon in _governmentIconDic.Values)
            {
                gIcon.gameObject.SetActive(false);
            }
            foreach (RequirementIcon rrIcon in _requirementIconDic.Values)
            {
                rrIcon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Closes popups on Leo, government and requirement icons; source and harbor icons are not
        /// touched.
        /// </summary>
        public virtual void HideBillboardPopupPanels()
        {
            foreach (LeoIcon leoIcon in leoIcons)
            {
                leoIcon.HidePopup();
            }
            foreach (GovernmentIcon gIcon in _governmentIconDic.Values)
            {
                gIcon.HidePopup();
            }
            foreach (RequirementIcon rrIcon in _requirementIconDic.Values)
            {
                rrIcon.HidePopup();
            }
        }

        /// <summary>
        /// Does the same setup as the OnShowPanel Leo loop, so a Leo created after the first show
        /// gets an icon that Update then manages.
        /// </summary>
        public void CreateNewLeoIcon(CharacterLeo newLeo)
        {
            LeoIcon leoDisplayObj = Instantiate(LeoIconPrefab);
            leoDisplayObj.transform.SetParent(LeoContainer.transform);
            leoDisplayObj.LeoObj = newLeo;
            leoDisplayObj.billBoard = this;
            leoDisplayObj.Initialize();
            leoIcons.Add(leoDisplayObj);
        }

        /// <summary>
        /// Compares only displayIndex, so icons with equal indexes compare as 0 and their relative
        /// order is not fixed.
        /// </summary>
        private class SourceIconComparer : IComparer<SourceIcon>
        {
            public int Compare(SourceIcon x, SourceIcon y)
            {
                return x.displayIndex.CompareTo(y.displayIndex);
            }
        }
    }
}
