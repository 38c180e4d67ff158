/*
 * Drives one news entry in the list. Initialize must run first: it stores the type and region,
 * shows the matching icon, looks up the matching active WorldReactionData in WorldManager, sets
 * colours and localized text, and subscribes to click events. FixedUpdate then fills the progress
 * image from the reaction's countdown or a shelter's build countdown, and opens the matching
 * billboard icon after OnClick has moved the camera. NewsList polls IsComplete, which also records
 * whether the action succeeded. It then calls Remove, which plays the success or fail animation,
 * fades the entry out and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    public class NewsListItem : MonoBehaviour
    {
        public GameObject icons;
        public Text newsText;
        [HideInInspector]
        public NewsListType newsType;
        [HideInInspector]
        public int belongRegionId;
        public GameObject selected;
        public CanvasGroup itemCanvas;
        public Image BgImage;
        [SerializeField]
        public Color redColor;
        [SerializeField]
        public Color blueColor;
        [SerializeField]
        public Color copColor;
        [SerializeField]
        public Color gaColor;
        [SerializeField]
        public Color rrColor;
        [SerializeField]
        public Color leoColor;
        [SerializeField]
        public Color shelterColor;

        /// <summary>
        /// Icon roots found by child name in Initialize; only the one for the current type stays
        /// active.
        /// </summary>
        private GameObject copObj;
        private GameObject gaObj;
        private GameObject rrObj;
        private GameObject leoObj;
        private GameObject shelterObj;

        private Image copProgress;
        private Image gaProgress;
        private Image rrProgress;
        private Image leoProgress;
        private Image shelterProgress;
        /// <summary>
        /// The fill image of the active icon; it is null for LEO.
        /// </summary>
        private Image currentProgress;
        /// <summary>
        /// The reaction this entry tracks. It stays null for LEO and BUILD_SHELTER, and for the
        /// other types when no matching reaction is active.
        /// </summary>
        private WorldReactionData wData;
        private CharacterLeo cLeo;

        /// <summary>
        /// Receives the success or fail trigger in Remove; only COP, RR, GA and SHELTER assign it.
        /// </summary>
        private Animator completeAnim;
        /// <summary>
        /// Keeps FixedUpdate, OnClick and IsComplete inactive until Initialize has run.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Set by OnClick so that a later FixedUpdate opens the billboard icon; cleared by screen
        /// or earth clicks and after the icon opens.
        /// </summary>
        private bool showPanel;
        /// <summary>
        /// The distance Add slides the entry; it equals NewsList.xDistance, so the entry lands at x
        /// 0.
        /// </summary>
        private float itemWidth = 350;

        /// <summary>
        /// Written by IsComplete; Remove uses it to choose the success or fail trigger.
        /// </summary>
        private bool isActionSuccess;

        public void Initialize(NewsListType newsType, int belongRegionId)
        {
            this.newsType = newsType;
            this.belongRegionId = belongRegionId;
            // These child names must exist under icons, or reading gameObject throws.
            shelterObj = icons.transform.FindChild("shelter").gameObject;
            leoObj = icons.transform.FindChild("leo").gameObject;
            rrObj = icons.transform.FindChild("RR").gameObject;
            gaObj = icons.transform.FindChild("GA").gameObject;
            copObj = icons.transform.FindChild("COP").gameObject;
            // Every icon starts hidden, so only the one chosen below is shown.
            shelterObj.SetActive(false);
            leoObj.SetActive(false);
            rrObj.SetActive(false);
            gaObj.SetActive(false);
            copObj.SetActive(false);
            wData = null;
            switch (newsType)
            {
                // Takes the first active reaction of either COP type; the region id plays no part
                // here.
                case NewsListType.COP:
                    for (int index = 0; index < WorldManager.Instance.activeReactionList.Count; index += 1)
                    {
                        if (WorldManager.Instance.activeReactionList[index].type == WorldReactionType.COP_VOTE ||
                            WorldManager.Instance.activeReactionList[index].type == WorldReactionType.COP_SCENARIO3)
                        {
                            wData = WorldManager.Instance.activeReactionList[index];
                            break;
                        }
                    }
                    BgImage.color = copColor;
                    copObj.SetActive(true);
                    currentProgress = copObj.transform.FindChild("conferrence/progress").GetComponent<Image>();
                    completeAnim = copObj.transform.FindChild("conferrence").GetComponent<Animator>();
                    // The lookup above must have found a reaction, because its holdCityId supplies
                    // the city name for the title.
                    newsText.text = string.Format(LocalizationManager.Instance.GetText("LOC_NewsList_Title_COP"), LocalizationManager.Instance.GetText("LOC_City_" + wData.holdCityId));
                    newsText.color = blueColor;
                    break;
                case NewsListType.LEO:
                    // Kept for IsComplete and OnClick, which read its StaySourceId.
                    cLeo = CharacterManager.Instance.Leo;
                    BgImage.color = leoColor;
                    leoObj.SetActive(true);
                    currentProgress = null;
                    completeAnim = null;
                    newsText.text = LocalizationManager.Instance.GetText("LOC_NewsList_Title_Leo");
                    newsText.color = blueColor;
                    break;
                case NewsListType.RR:
                    // Matches the region-requirement reaction whose affectRegionId equals this
                    // entry's region.
                    for (int index = 0; index < WorldManager.Instance.activeReactionList.Count; index += 1)
                    {
                        if (WorldManager.Instance.activeReactionList[index].type == WorldReactionType.REGION_REQUIREMENT &&
                            WorldManager.Instance.activeReactionList[index].affectRegionId == belongRegionId)
                        {
                            wData = WorldManager.Instance.activeReactionList[index];
                            break;
                        }
                    }
                    BgImage.color = rrColor;
                    rrObj.SetActive(true);
                    currentProgress = rrObj.transform.FindChild("IconContainer/Icon/Progress").GetComponent<Image>();
                    completeAnim = rrObj.transform.FindChild("IconContainer").GetComponent<Animator>();
                    newsText.text = string.Format(LocalizationManager.Instance.GetText("LOC_NewsList_Title_RR"), LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + belongRegionId));
                    newsText.color = redColor;
                    break;
                case NewsListType.GA:
                    for (int index = 0; index < WorldManager.Instance.activeReactionList.Count; index += 1)
                    {
                        if (WorldManager.Instance.activeReactionList[index].type == WorldReactionType.GOVERNMENT_ACTION &&
                            WorldManager.Instance.activeReactionList[index].affectRegionId == belongRegionId)
                        {
                            wData = WorldManager.Instance.activeReactionList[index];
                            break;
                        }
                    }
                    BgImage.color = gaColor;
                    gaObj.SetActive(true);
                    currentProgress = gaObj.transform.FindChild("IconContainer/Icon/progress").GetComponent<Image>();
                    completeAnim = gaObj.transform.FindChild("IconContainer").GetComponent<Animator>();
                    newsText.text = string.Format(LocalizationManager.Instance.GetText("LOC_NewsList_Title_GA"), LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + belongRegionId));
                    newsText.color = blueColor;
                    break;
                // SHELTER reuses the GA icon, colour, animator and title, but matches a
                // BUILD_SHELTER reaction by shelterRegionId.
                case NewsListType.SHELTER:
                    for (int index = 0; index < WorldManager.Instance.activeReactionList.Count; index += 1)
                    {
                        if (WorldManager.Instance.activeReactionList[index].type == WorldReactionType.BUILD_SHELTER &&
                            WorldManager.Instance.activeReactionList[index].shelterRegionId == belongRegionId)
                        {
                            wData = WorldManager.Instance.activeReactionList[index];
                            break;
                        }
                    }
                    BgImage.color = gaColor;
                    gaObj.SetActive(true);
                    currentProgress = gaObj.transform.FindChild("IconContainer/Icon/progress").GetComponent<Image>();
                    completeAnim = gaObj.transform.FindChild("IconContainer").GetComponent<Animator>();
                    newsText.text = string.Format(LocalizationManager.Instance.GetText("LOC_NewsList_Title_GA"), LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + belongRegionId));
                    newsText.color = blueColor;
                    break;
                // No reaction lookup and no completeAnim here; progress and completion come from
                // the region's shelter cities instead.
                case NewsListType.BUILD_SHELTER:
                    BgImage.color = shelterColor;
                    shelterObj.SetActive(true);
                    currentProgress = shelterObj.transform.FindChild("IconContainer/Icon/progress").GetComponent<Image>();
                    newsText.text = LocalizationManager.Instance.GetText("LOC_NewsList_Title_Shelter");
                    newsText.color = blueColor;
                    break;
            }
            // Either click event cancels a pending showPanel.
            EventManager.Instance.OnClickEarth += OnClickEarth;
            EventManager.Instance.OnClickScreen += OnClickScreen;
            isInitialized = true;
        }

        protected void OnClickScreen(System.Object sender, ScreenClickEventArgs args)
        {
            showPanel = false;
        }

        protected void OnClickEarth(System.Object obj, EarthClickEventArgs args)
        {
            showPanel = false;
        }

        private void FixedUpdate()
        {
            if (isInitialized)
            {
                float progress = 0;
                switch (newsType)
                {
                    case NewsListType.COP:
                    case NewsListType.GA:
                    case NewsListType.RR:
                    case NewsListType.SHELTER:
                        // The fill rises as the countdown falls. Example: countdownTurn 3 of
                        // maxCountdown 4 gives 1 - 0.75 = 0.25.
                        progress = 1 - (float)wData.countdownTurn / (float)wData.maxCountdown;
                        currentProgress.fillAmount = progress;
                        break;
                    case NewsListType.BUILD_SHELTER:
                        Region region = WorldManager.Instance.GetRegionDictionary()[belongRegionId];
                        // Uses only the first shelter city that is not destroyed; if all are
                        // destroyed, progress stays 0.
                        foreach (int shelterId in region.NewShelterCityList)
                        {
                            SourceNode shelterSource = WorldManager.Instance.GetSourceNode(shelterId);
                            if (!shelterSource.GetIsDestroyed())
                            {
                                // Example: ShelterCountDown 6 with ShelterBuildTime 8 gives a fill
                                // of 0.25.
                                progress = 1 - (float)shelterSource.ShelterCountDown / (float)WorldManager.Instance.GlobalTable.ShelterBuildTime;
                                break;
                            }
                        }
                        currentProgress.fillAmount = progress;
                        break;
                    case NewsListType.LEO:
                        break;
                }
                // Opening waits while CameraControl reports a tutorial move; showPanel stays set,
                // so it is tried again on the next step.
                if (showPanel &&
                    !CameraControl.Instance.IsInTutorialMoving)
                {
                    Panel_SourceBillboard billboardPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                    switch (newsType)
                    {
                        case NewsListType.COP:
                            // Each case opens the billboard icon keyed by the same city or region
                            // id that OnClick pointed the camera at.
                            billboardPanel.GetSourceIconDic[wData.holdCityId].OnClickCOP();
                            break;
                        case NewsListType.RR:
                            billboardPanel.GetRequirementIconDic[wData.affectRegionId].OnClick();
                            break;
                        case NewsListType.GA:
                            billboardPanel.GetGovernmentIconDic[wData.affectRegionId].OnClick();
                            break;
                        case NewsListType.SHELTER:
                            billboardPanel.GetGovernmentIconDic[wData.shelterRegionId].OnClick();
                            break;
                        case NewsListType.BUILD_SHELTER:
                            break;
                        case NewsListType.LEO:
                            break;
                    }
                    // Cleared so the icon opens only once per click.
                    showPanel = false;
                }
            }
        }
        public void OnClick()
        {
            // Clicks are ignored while a world sequence runs or while a disaster UI button is
            // active.
            if (WorldManager.Instance.IsSequenceStart)
                return;
            if (DisasterManager.Instance.IsUIDisasterButtonActive())
                return;
            if (isInitialized)
            {
                switch (newsType)
                {
                    case NewsListType.COP:
                        // Zooms to MinSize on the reaction's host city and flags the billboard to
                        // open in FixedUpdate.
                        CameraControl.Instance.SetCameraLookAt(WorldManager.Instance.GetSourceNode(wData.holdCityId).transform.position, CameraControl.Instance.MinSize);
                        showPanel = true;
                        break;
                    case NewsListType.RR:
                        CameraControl.Instance.SetCameraLookAt(WorldManager.Instance.GetRegionDictionary()[wData.affectRegionId].linkPointObject.transform.position, CameraControl.Instance.MinSize);
                        showPanel = true;
                        break;
                    case NewsListType.GA:
                        CameraControl.Instance.SetCameraLookAt(WorldManager.Instance.GetRegionDictionary()[wData.affectRegionId].linkPointObject.transform.position, CameraControl.Instance.MinSize);
                        showPanel = true;
                        break;
                    case NewsListType.SHELTER:
                        CameraControl.Instance.SetCameraLookAt(WorldManager.Instance.GetRegionDictionary()[wData.shelterRegionId].linkPointObject.transform.position, CameraControl.Instance.MinSize);
                        showPanel = true;
                        break;
                    case NewsListType.BUILD_SHELTER:
                        Region region = WorldManager.Instance.GetRegionDictionary()[belongRegionId];
                        // With more than one new shelter city the camera frames the region's link
                        // point; with exactly one it frames that city.
                        if (region.NewShelterCityList.Count > 1)
                        {
                            CameraControl.Instance.SetCameraLookAt(region.linkPointObject.transform.position, CameraControl.Instance.MinSize);
                        }
                        else
                        {
                            CameraControl.Instance.SetCameraLookAt(WorldManager.Instance.GetSourceNode(region.NewShelterCityList[0]).transform.position, CameraControl.Instance.MinSize);
                        }
                        break;
                    case NewsListType.LEO:
                        // LEO only moves the camera; no panel is opened.
                        CameraControl.Instance.SetCameraLookAt(WorldManager.Instance.GetSourceNode(cLeo.StaySourceId).transform.position, CameraControl.Instance.MinSize);
                        break;
                }
            }
        }

        public bool IsComplete()
        {
            if (isInitialized)
            {
                float progress = 0;
                switch (newsType)
                {
                    case NewsListType.COP:
                    case NewsListType.GA:
                    case NewsListType.RR:
                    case NewsListType.SHELTER:
                        // A reaction entry is complete once its WorldReactionData has left the
                        // active list.
                        if (!WorldManager.Instance.activeReactionList.Contains(wData))
                        {
                            progress = 1;
                        }
                        break;
                    case NewsListType.BUILD_SHELTER:
                        Region region = WorldManager.Instance.GetRegionDictionary()[belongRegionId];
                        // Assumed destroyed until a surviving shelter city is found.
                        bool destroyed = true;
                        foreach (int shelterId in region.NewShelterCityList)
                        {
                            SourceNode shelterSource = WorldManager.Instance.GetSourceNode(shelterId);
                            if (!shelterSource.GetIsDestroyed())
                            {
                                destroyed = false;
                                // Only the first surviving city is checked: the entry is complete
                                // when its shelter is built and still running otherwise.
                                if (shelterSource.IsShelterBuilt)
                                {
                                    progress = 1;
                                }
                                break;
                            }
                        }
                        // If every shelter city is destroyed, the entry ends as a failure; any
                        // survivor marks it a success, though it stays incomplete until the
                        // shelter is built.
                        if (destroyed)
                        {
                            isActionSuccess = false;
                            progress = 1;
                        }
                        else
                        {
                            isActionSuccess = true;
                        }
                        break;
                    case NewsListType.LEO:
                        // Leo's entry ends when he no longer stays at any source, which
                        // StaySourceId marks with -1.
                        if (cLeo.StaySourceId == -1)
                        {
                            progress = 1;
                        }
                        break;
                }
                if (progress < 1)
                {
                    return false;
                }
                else
                {
                    // Reaction entries take success from the reaction's result; LEO and
                    // BUILD_SHELTER keep whatever isActionSuccess already holds.
                    if (wData != null)
                    {
                        isActionSuccess = wData.result == WorldReactionData.ResultType.SUCCESS ? true : false;
                    }
                    return true;
                }
            }
            return false;
        }

        public void Add()
        {
            Vector3 newPos = transform.localPosition;
            // Slides 350 units right from the start position NewsList gives it, over 0.4 s, while
            // Appear fades alpha up from 0.
            newPos.x += itemWidth;
            iTween.MoveTo(gameObject, iTween.Hash(
                "position", newPos,
                "isLocal", true,
                "time", 0.4f
            ));
            itemCanvas.alpha = 0;
            StartCoroutine(Appear());
        }

        public void Remove()
        {
            // Only types with both an animator and a progress image play the result trigger; LEO
            // and BUILD_SHELTER skip it.
            if (completeAnim != null && currentProgress != null)
            {
                if (isActionSuccess)
                {
                    completeAnim.SetTrigger("success");
                }
                else
                {
                    completeAnim.SetTrigger("fail");
                }
            }
            StartCoroutine(Disappear());
            // The object is destroyed 2.5 s after Remove, while NewsList holds off further changes
            // for 3 s from the same moment.
            Destroy(gameObject, 2.5f);
        }

        IEnumerator Disappear()
        {
            // Holds full opacity for 2 s, which leaves time for the result animation, then fades
            // at 1 alpha per second.
            yield return new WaitForSeconds(2f);
            while (itemCanvas.alpha > 0)
            {
                float _alpha = itemCanvas.alpha;
                _alpha -= 1f * Time.deltaTime;
                if (_alpha < 0)
                {
                    _alpha = 0;
                }
                itemCanvas.alpha = _alpha;
                yield return null;
            }
        }
        IEnumerator Appear()
        {
            // Fades in at 2 alpha per second, so from 0 it reaches 1 in about 0.5 s; the clamp
            // makes the loop end exactly at 1.
            while (itemCanvas.alpha < 1)
            {
                float _alpha = itemCanvas.alpha;
                _alpha += 2f * Time.deltaTime;
                if (_alpha > 1)
                {
                    _alpha = 1;
                }
                itemCanvas.alpha = _alpha;
                yield return null;
            }
        }

        /// <summary>
        /// Hides the selected object; UnSelected shows it again.
        /// </summary>
        public void Selected()
        {
            selected.SetActive(false);
        }

        public void UnSelected()
        {
            selected.SetActive(true);
        }
    }

}
