/*
 * Shows a marker over one city when that city hosts one of Leo's followers. The marker has a
 * progress fill for the follower's countdown and a popup with a description and a bribe button.
 * UpdateLeoIcon drives each refresh. _CheckFollowerState works out the follower type from
 * WorldManager_Scenario4's follower lists, _RealizeIconPosition scales and places the marker,
 * _RealizeBackImage switches between the normal and corrupted look, and _UpdatePopupPanel
 * refreshes an open popup. Initialize must run first: it caches the panel background and
 * subscribes to click events, which OnDestroyIcon removes. A bribe turns the follower into its
 * corrupted variant and spends dark force points.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Manager;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Cameras;
using Assets.Script.Utilities;
using Assets.Script.GamePlay.Visual;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Assets.Script.UI
{
    public class LeoFollowerIcon : MonoBehaviour
    {
        // The height buffer of the description panel used for calculating the total height
        private const float panelHeightBuff = 60f;

        /// <summary>
        /// Vertical gap that SetLayout leaves between the text and the image, and between the image
        /// and the button.
        /// </summary>
        private const float localHeightBuff = 10f;

        /// <summary>
        /// Title and description colours for corrupted (bad) and normal (good) followers, applied
        /// by _RealizeBackImage. goodTitleColor also tints the fill images.
        /// </summary>
        [SerializeField]
        public Color badTitleColor;

        [SerializeField]
        public Color goodTitleColor;

        [SerializeField]
        public Color badDesColor;

        [SerializeField]
        public Color goodDesColor;

        public GameObject panelContent;
        public Text panelText;
        public Text titleText;

        public Sprite badBgSprite;
        public Sprite goodBgSprite;

        public GameObject panelContainer;
        public GameObject iconContainer;

        public List<GameObject> badImages;
        public List<Image> FillImages;

        public GameObject CarbonFollower;
        public GameObject AwarenessFollower;
        public GameObject CCSFollower;
        public GameObject SpecialFollower;


        public Image AwarenessProgress;
        public Image CcsProgress;
        public Image CarbonProgress;
        public Image SpecialProgress;
        public Button BrideButton;
        public Text BrideText;
        public Text CostText;
        public CanvasGroup CostObj;

        [HideInInspector]
        public SourceIcon cityIcon;

        [HideInInspector]
        public SourceNode cityObj;

        /// <summary>
        /// Full duration for each follower kind. _CheckFollowerState divides the stored follower
        /// value by it to get the progress fill, and the special popup compares against
        /// specialFollowerWait.
        /// </summary>
        [HideInInspector]
        public float specialFollowerWait;
        [HideInInspector]
        public float awarenessFollowerWait;
        [HideInInspector]
        public float ccsFollowerWait;
        [HideInInspector]
        public float carbonFollowerWait;

        /// <summary>
        /// Base bribe cost per follower kind. The cost shown and charged is this base plus
        /// brideAddOnMoney times BribeTimes.
        /// </summary>
        [HideInInspector]
        public int CarbonFollowerPrice;
        [HideInInspector]
        public int AwarenessFollowerPrice;
        [HideInInspector]
        public int CCSFollowerPrice;
        [HideInInspector]
        public int SpecialFollowerPrice;

        /// <summary>
        /// Pooled city-destroy effect. It is spawned only while this field is null, and no code in
        /// this class clears it, so one instance spawns it at most once.
        /// </summary>
        protected GameObject destroyVfx;

        /// <summary>
        /// True while the popup is meant to be open. _RealizeIconPosition and UpdateIcon use it to
        /// keep the panel shown, faded and refreshed.
        /// </summary>
        protected bool _IsPopupShowing;

        /// <summary>
        /// Cached follower type. _CheckFollowerState looks it up only while it is NONE and resets
        /// it when the city leaves the record list. After that, only OnClickBride changes it.
        /// </summary>
        protected Leo_Follower_Type _FollowerType;

        /// <summary>
        /// Set when Leo is staying at this city. It halves the displayed value and hides the bribe
        /// button.
        /// </summary>
        protected bool _IsMeetLeo;

        /// <summary>
        /// Image on panelContent, cached by Initialize. _RealizeBackImage uses it before any popup
        /// is shown, so Initialize must have run.
        /// </summary>
        protected Image panelBgImage;

        /// <summary>
        /// True only when this object is active and at least one of its two containers is active.
        /// </summary>
        public bool isVisible { get { return this.gameObject.activeSelf && (panelContainer.activeSelf || iconContainer.activeSelf); } }

        public GameObject panelTitle;

        public GameObject panelImage;

        public GameObject panelButton;

        public void UpdateLeoIcon()
        {
            UpdateIcon();
        }

        /// <summary>
        /// Both containers start hidden, and the icon reappears on the next UpdateLeoIcon if a
        /// follower exists. Calling this twice without OnDestroyIcon subscribes the handlers twice.
        /// </summary>
        public virtual void Initialize()
        {
            _IsPopupShowing = false;

            panelContainer.SetActive(false);
            iconContainer.SetActive(false);

            panelBgImage = panelContent.GetComponent<Image>();

            // Register for click earth event and click screen event
            EventManager.Instance.OnClickEarth += OnClickEarth;
            EventManager.Instance.OnClickScreen += OnClickScreen;
        }

        /// <summary>
        /// Clicks on this icon's own hierarchy, or on an object tagged TimeBoard, keep the popup
        /// open. Any other click, including one with no clicked object, closes it.
        /// </summary>
        private void OnClickScreen(object sender, ScreenClickEventArgs args)
        {
            if (args.onClickGameObj != null)
            {
                if (args.onClickGameObj.transform.IsChildOf(this.transform) || args.onClickGameObj.tag == "TimeBoard")
                    return;
            }

            HidePopup();
        }

        private void OnClickEarth(object obj, EarthClickEventArgs args)
        {
            HidePopup();
        }

        /// <summary>
        /// The marker is placed and coloured only when a follower exists. _CheckFollowerState
        /// already hides everything when there is none. The popup text is refreshed every update
        /// while it is open.
        /// </summary>
        private void UpdateIcon()
        {
            if (!_CheckFollowerState())
            {
                return;
            }

            bool showPanel = _RealizeIconPosition();

            _RealizeBackImage();

            if (_IsPopupShowing)
            {
                _UpdatePopupPanel();
            }
        }

        /// <summary>
        /// Returns true when the city has a follower. It also updates the progress fill and keeps
        /// exactly one of the four follower visuals active. When the follower disappears, it hides
        /// the marker, plays the destroy effect once and closes the popup.
        /// </summary>
        protected virtual bool _CheckFollowerState()
        {
            bool icon_show = false;

            var wm = WorldManager.Instance as WorldManager_Scenario4;

            // The first lookup scans enum values 0 to 8 in order and takes the first type whose
            // list contains this city. A type that is already cached is kept while the city stays
            // in the record list.
            if (_FollowerType == Leo_Follower_Type.NONE && wm.PM_LeoFollower_RecordList.Contains(cityObj.m_sourceId))
            {
                for (int i = 0; i < 9; i++)
                {
                    Leo_Follower_Type type = (Leo_Follower_Type)i;
                    if(wm.PM_LeoFollower_List[type].ContainsKey(cityObj.m_sourceId))
                    {
                        _FollowerType = type;
                        break;
                    }
                }
            }
            else if(!wm.PM_LeoFollower_RecordList.Contains(cityObj.m_sourceId))
            {
                // The city is no longer recorded, so the cached type is cleared and the marker is
                // torn down further below.
                _FollowerType = Leo_Follower_Type.NONE;
            }

            if (_FollowerType != Leo_Follower_Type.NONE)
            {
                icon_show = true;
            }

            if (icon_show)
            {
                // Leo being at this city changes what _UpdatePopupPanel shows.
                if (CharacterManager.Instance.Leo.StaySourceId == cityObj.m_sourceId)
                {
                    _IsMeetLeo = true;
                }
                else
                {
                    _IsMeetLeo = false;
                }

                if (!iconContainer.activeSelf)
                {
                    iconContainer.SetActive(true);
                }

                if (_FollowerType == Leo_Follower_Type.SPECIAL_FOLLOWER || _FollowerType == Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED)
                {
                    // A special follower's fill is forced to 0 while any active government action
                    // or region requirement targets the city's region. Other reaction types are
                    // ignored.
                    var flag = false;

                    //Check for reaction
                    for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++)
                    {
                        var activeReaction = WorldManager.Instance.activeReactionList[i];
                        switch (activeReaction.type)
                        {
                            case Assets.Script.Manager.WorldReactionType.GOVERNMENT_ACTION:
                            case Assets.Script.Manager.WorldReactionType.REGION_REQUIREMENT:
                                if (activeReaction.affectRegionId == cityObj.GetBelongRegionId())
                                    flag = true;
                                break;
                        }
                    }

                    if (flag)
                    {
                        SpecialProgress.fillAmount = 0f;
                    }
                    else
                    {
                        if (wm.PM_LeoFollower_List.ContainsKey(_FollowerType) && wm.PM_LeoFollower_List[_FollowerType].ContainsKey(cityObj.m_sourceId))
                        {
                            // Fill is 1 minus the stored value divided by the wait. For example, a
                            // stored value of 4 with a wait of 10 gives 0.6. If the city has no
                            // entry for the type, the previous fill is left unchanged.
                            SpecialProgress.fillAmount = 1f - wm.PM_LeoFollower_List[_FollowerType][cityObj.m_sourceId] / specialFollowerWait;
                        }
                    }
                }
                else
                {
                    switch (_FollowerType)
                    {
                        case Leo_Follower_Type.AWARENESS_FOLLOWER:
                        case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED:
                            if (wm.PM_LeoFollower_List.ContainsKey(_FollowerType) && wm.PM_LeoFollower_List[_FollowerType].ContainsKey(cityObj.m_sourceId))
                            {
                                AwarenessProgress.fillAmount = 1f - wm.PM_LeoFollower_List[_FollowerType][cityObj.m_sourceId] / awarenessFollowerWait;
                            }
                            break;
                        
                        case Leo_Follower_Type.CARBON_FOLLOWER:
                        case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED:
                            if (wm.PM_LeoFollower_List.ContainsKey(_FollowerType) && wm.PM_LeoFollower_List[_FollowerType].ContainsKey(cityObj.m_sourceId))
                            {
                                CarbonProgress.fillAmount = 1f - wm.PM_LeoFollower_List[_FollowerType][cityObj.m_sourceId] / carbonFollowerWait;
                            }
                            break;

                        case Leo_Follower_Type.CCS_FOLLOWER:
                        case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED:
                            if (wm.PM_LeoFollower_List.ContainsKey(_FollowerType) && wm.PM_LeoFollower_List[_FollowerType].ContainsKey(cityObj.m_sourceId))
                            {
                                CcsProgress.fillAmount = 1f - wm.PM_LeoFollower_List[_FollowerType][cityObj.m_sourceId]/ccsFollowerWait;
                            }
                            break;
                    }
                }

                // Normal and corrupted variants share the same visual. Only the colours from
                // _RealizeBackImage tell them apart.
                switch (_FollowerType)
                {
                    case Leo_Follower_Type.AWARENESS_FOLLOWER:
                    case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED:
                        CCSFollower.SetActive(false);
                        SpecialFollower.SetActive(false);
                        AwarenessFollower.SetActive(true);
                        CarbonFollower.SetActive(false);
                        break;
                    case Leo_Follower_Type.CARBON_FOLLOWER:
                    case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED:
                        CCSFollower.SetActive(false);
                        SpecialFollower.SetActive(false);
                        AwarenessFollower.SetActive(false);
                        CarbonFollower.SetActive(true);
                        break;
                    case Leo_Follower_Type.CCS_FOLLOWER:
                    case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED:
                        CCSFollower.SetActive(true);
                        SpecialFollower.SetActive(false);
                        AwarenessFollower.SetActive(false);
                        CarbonFollower.SetActive(false);
                        break;
                    case Leo_Follower_Type.SPECIAL_FOLLOWER:
                    case Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED:
                        CCSFollower.SetActive(false);
                        SpecialFollower.SetActive(true);
                        AwarenessFollower.SetActive(false);
                        CarbonFollower.SetActive(false);
                        break;
                }
            }
            else
            {
                // Runs only on the transition from shown to hidden, so the effect plays when a
                // follower disappears, not on every frame without one.
                if (iconContainer.activeSelf)
                {
                    iconContainer.SetActive(false);

                    // create vfx
                    if (destroyVfx == null)
                    {
                        // The effect is parented to the city's source object at zero offset and
                        // unit scale, so it sits on the city itself.
                        destroyVfx = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.VFX_CITY_DESTROY);

                        destroyVfx.transform.SetParent(cityIcon.source.transform);
                        destroyVfx.transform.localPosition = Vector3.zero;
                        destroyVfx.transform.localScale = Vector3.one;

                        // After LookAt, the effect's forward axis points at the earth centre.
                        destroyVfx.transform.LookAt(GameConstConfig.earthcenter);
                        Vector3 pointPos = cityIcon.source.transform.position - GameConstConfig.earthcenter;

                        Vector3 normal = Vector3.up;
                        // normal2 is world up crossed with the radial vector. It is a tangent
                        // along the local east–west direction at the city, and the effect's up
                        // axis is rolled onto it.
                        Vector3 normal2 = Vector3.Cross(normal, pointPos);
                        Vector3 right = destroyVfx.transform.up;
                        float angle2 = Vector3.Angle(normal2, right);

                        // Vector3.Angle is unsigned, between 0 and 180. The sign of this triple
                        // product picks which way to roll around the forward axis so that up lands
                        // on normal2 rather than its mirror.
                        var sign = Vector3.Dot(Vector3.Cross(right, normal2), pointPos) < 0 ? 1f : -1f;

                        destroyVfx.transform.Rotate(Vector3.forward, angle2 * sign, Space.Self);

                        destroyVfx.SetActive(true);

                        Assets.Script.GamePlay.Visual.VFXCityDestroy vfxCityDestroy = destroyVfx.GetComponent<VFXCityDestroy>();
                        if (vfxCityDestroy != null)
                            vfxCityDestroy.Initialize(cityIcon);

                        WorldManager.Instance.InitializeObjectPlaySpeed(destroyVfx);
                    }
                }
                HidePopup();
            }
            return icon_show;
        }

        /// <summary>
        /// Corrupted types get the bad sprite and colours. Every other type, including NONE, gets
        /// the good ones. The comparisons avoid reassigning values that are already set.
        /// </summary>
        protected virtual void _RealizeBackImage()
        {
            switch (_FollowerType)
            {
                case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED:
                case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED:
                case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED:
                case Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED:
                    for (int i = 0; i < badImages.Count; i++)
                    {
                        if (!badImages[i].activeSelf)
                        {
                            badImages[i].SetActive(true);
                        }
                    }
                    for (int i = 0; i < FillImages.Count; i++)
                    {
                        // A light red tint: full red, with green and blue at 196/255.
                        FillImages[i].color = new Color(1,196/255f,196/255f,1);
                    }
                    if (panelBgImage.sprite != badBgSprite)
                    {
                        panelBgImage.sprite = badBgSprite;
                    }
                    if (titleText.color != badTitleColor)
                    {
                        titleText.color = badTitleColor;
                    }
                    if (panelText.color != badDesColor)
                    {
                        panelText.color = badDesColor;
                    }
                    break;
                default:
                    // Unlike the corrupted branch, this branch deactivates the bad images without
                    // first checking whether they are active.
                    for (int i = 0; i < badImages.Count; i++)
                    {
                        badImages[i].SetActive(false);
                    }
                    for (int i = 0; i < FillImages.Count; i++)
                    {
                        FillImages[i].color = goodTitleColor;
                    }

                    if (panelBgImage.sprite != goodBgSprite)
                    {
                        panelBgImage.sprite = goodBgSprite;
                    }
                    if (titleText.color != goodTitleColor)
                    {
                        titleText.color = goodTitleColor;
                    }
                    if (panelText.color != goodDesColor)
                    {
                        panelText.color = goodDesColor;
                    }

                    break;
            }
        }

        /// <summary>
        /// Returns false and hides both containers when the city icon is hidden. Otherwise it
        /// copies the city icon's fade, scales by camera zoom and places the marker above the city.
        /// The return value is not used by UpdateIcon.
        /// </summary>
        protected virtual bool _RealizeIconPosition()
        {
            if (!cityIcon.needToShow)
            {
                if (iconContainer.activeSelf)
                {
                    iconContainer.SetActive(false);
                }
                if (panelContainer.activeSelf)
                {
                    panelContainer.SetActive(false);
                }

                return false;
            }

            // The city icon's container alpha is mirrored onto this marker, and onto the panel
            // while the popup is open. Any value of 1 or more is written as exactly 1.
            var alpha = cityIcon.IconcontainerCanvasGroup.alpha;

            if (alpha < 1)
            {
                if (!iconContainer.activeSelf)
                    iconContainer.SetActive(true);

                if (_IsPopupShowing)
                {
                    if (!panelContainer.activeSelf)
                        panelContainer.SetActive(true);

                    panelContainer.GetComponent<CanvasGroup>().alpha = alpha;
                }

                iconContainer.GetComponent<CanvasGroup>().alpha = alpha;

            }
            else
            {
                if (!iconContainer.activeSelf)
                    iconContainer.SetActive(true);

                if (_IsPopupShowing)
                {
                    if (!panelContainer.activeSelf)
                        panelContainer.SetActive(true);

                    panelContainer.GetComponent<CanvasGroup>().alpha = 1;
                }

                iconContainer.GetComponent<CanvasGroup>().alpha = 1;

            }

            //Scientific zooming
            var scaleRatio = -(CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 2 + 1f;
            
            // scaleRatio is 1 minus half the field of view's position between MinSize and MaxSize.
            // It is 1 at MinSize and 0.5 at MaxSize. For example, with a range of 20 to 60 and a
            // field of view of 40, it is 0.75. The panel gets the inverse scale so that, under
            // this transform, it keeps unit size. That inverse is applied only while the popup is
            // open.
            if (_IsPopupShowing)
                panelContainer.transform.localScale = new Vector3(1/scaleRatio, 1 / scaleRatio, 1);

            transform.localScale = new Vector3(scaleRatio, scaleRatio, 1);

            // The marker starts from the city icon's local position and is lifted by a height
            // offset.
            Vector3 localPos = cityIcon.transform.localPosition;

            float heightBuff = 0.0f;

            // The offset depends on the city's starting health tier: 60 up to CityState1, 69 up to
            // CityState2, and 82 above that.
            if (cityObj.CityInitHealthPoint <= WorldManager.Instance.CityState1)
            {
                heightBuff = panelHeightBuff;
            }
            else if (cityObj.CityInitHealthPoint <= WorldManager.Instance.CityState2)
            {
                heightBuff = 69f;
            }
            else
            {
                heightBuff = 82f;
            }

            // An active second button row overrides the tier offset with 156.
            if (cityIcon.buttonContainer2.activeSelf)
            {
                heightBuff = 156;
            }

            // The lift shrinks with zoom. For example, 82 at a ratio of 0.75 lifts the marker by
            // 61.5.
            localPos.y += (heightBuff) * scaleRatio;

            if (transform.localPosition != localPos)
            {
                transform.localPosition = localPos;
            }

            return true;
        }

        /// <summary>
        /// Local offsets of the popup content relative to the marker, chosen by ShowPopup.
        /// </summary>
        public float downY = -50.0f;

        public float upY = 143.0f;

        public float leftX = -243.0f;

        public float rightX = 243.0f;

        public float ZOffset = 0.1f;

        /// <summary>
        /// Opens the description popup, closes the HUD's own description panel, and places the
        /// content on the side away from the marker's position.
        /// </summary>
        private void ShowPopup()
        {
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description);
            Panel_InGameHUD panel=(UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);

            if (panel != null)
            {
                panel.DeactiveDescriptionPanel();
            }
            Vector3 panelLocalPos = panelContent.transform.localPosition;

            // A marker above y 20 gets the panel below it. A marker to the right of x 0 gets the
            // panel on its left, and the reverse in each case.
            if (transform.localPosition.y > 20f)
            {
                panelLocalPos.y = downY;
            }
            else
            {
                panelLocalPos.y = upY;
            }

            if (transform.localPosition.x > 0f)
            {
                panelLocalPos.x = leftX;
            }
            else
            {
                panelLocalPos.x = rightX;
            }
            panelContent.transform.localPosition = panelLocalPos;

            // The text and button are filled in before the panel is activated and sized.
            // _IsPopupShowing is still false during this call.
            _UpdatePopupPanel();

            _IsPopupShowing = true;

            if (!panelContainer.activeSelf)
            {
                panelContainer.SetActive(true);
            }
            // StartCoroutine needs this object to be active, as it must already be for the icon to
            // be clicked.
            StartCoroutine(SetLayout());
        }

        /// <summary>
        /// Waits one frame before reading sizes, so that sizes changed in that frame after the new
        /// text are the ones summed.
        /// </summary>
        IEnumerator SetLayout()
        {
            yield return null;

            // The height is title plus text plus image, plus the button only if it is active, plus
            // 60. For example, 40 + 120 + 80 + 50 + 60 gives 350.
            float totalHeight = panelTitle.GetComponent<RectTransform>().sizeDelta.y +
                                panelText.GetComponent<RectTransform>().sizeDelta.y +
                                panelImage.GetComponent<RectTransform>().sizeDelta.y;
            if (panelButton.activeSelf)
            {
                totalHeight += panelButton.GetComponent<RectTransform>().sizeDelta.y;
            }

            totalHeight += panelHeightBuff;
            Vector2 newSize = panelContent.GetComponent<RectTransform>().sizeDelta;
            panelContent.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize.x, totalHeight);

            // Stacks the image 10 units below the bottom of the text, then the button 10 units
            // below the image. The button is repositioned even when it is hidden.
            Vector2 pos = panelImage.transform.localPosition;
            pos.y = panelText.transform.localPosition.y - panelText.GetComponent<RectTransform>().sizeDelta.y - localHeightBuff;
            panelImage.transform.localPosition = pos;

            pos = panelButton.transform.localPosition;
            pos.y = panelImage.transform.localPosition.y - panelImage.GetComponent<RectTransform>().sizeDelta.y - localHeightBuff;
            panelButton.transform.localPosition = pos;
        }

        public void HidePopup()
        {
            _IsPopupShowing = false;
            if (panelContainer.activeSelf)
            {
                panelContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Toggles the popup. The icon's button presumably calls this.
        /// </summary>
        public void OnClick()
        {
            if (_IsPopupShowing)
            {
                HidePopup();
            }
            else
            {
                ShowPopup();
            }
        }

        /// <summary>
        /// Writes the description and bribe button for the current type. It also re-runs the layout
        /// when the button's visibility changes, because the button counts toward the panel height.
        /// </summary>
        protected virtual void _UpdatePopupPanel()
        {
            bool currState = BrideButton.gameObject.activeSelf;
            var wm = WorldManager.Instance as WorldManager_Scenario4;
            // The list for _FollowerType is indexed without checking whether it contains the city.
            // This method therefore expects the city to be present under its current type.
            float reactTime = wm.PM_LeoFollower_List[_FollowerType][cityObj.m_sourceId];

            switch (_FollowerType)
            {
                case Leo_Follower_Type.AWARENESS_FOLLOWER:
                    // When Leo is at the city, the displayed value is halved and floored. For
                    // example, 7 shows as 3, and no bribe is offered.
                    if (_IsMeetLeo)
                        reactTime = Mathf.Floor(reactTime / 2);
                    panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_Follower_Awareness_Description"), reactTime);
                    if (!_IsMeetLeo)
                    {
                        // Bribe cost is the base price plus brideAddOnMoney times BribeTimes. For
                        // example, 100 + 20 × 2 = 140. It rises after each bribe.
                        var addon = AwarenessFollowerPrice + wm.brideAddOnMoney * wm.BribeTimes;
                        BrideButton.gameObject.SetActive(true);
                        CostText.text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost")+ addon;
                        // The button stays visible when the player cannot afford the bribe, but it
                        // becomes non-interactive and the cost is dimmed to half alpha.
                        if (DarkForceManager.Instance.DarkForcePoints >= addon)
                        {
                            CostObj.alpha = 1.0f;
                            BrideButton.interactable=(true);
                            BrideText.color=(Color.white);
                        }
                        else
                        {
                            CostObj.alpha = 0.5f;
                            BrideButton.interactable=(false);
                            BrideText.color=(Color.gray);
                        }
                    }else
                    {
                        BrideButton.gameObject.SetActive(false);
                    }
                    break;
                case Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED:
                            panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_CorruptedFollower_Awareness_Description"), reactTime);
                    BrideButton.gameObject.SetActive(false);
                    break;
                case Leo_Follower_Type.CARBON_FOLLOWER:
                    if (_IsMeetLeo)
                        reactTime = Mathf.Floor(reactTime / 2);
                    panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_Follower_Carbon_Description"), reactTime);
                    if (!_IsMeetLeo)
                    {
                        var addon = CarbonFollowerPrice + wm.brideAddOnMoney * wm.BribeTimes;
                        BrideButton.gameObject.SetActive(true);
                        CostText.text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost")+ addon;
                        if (DarkForceManager.Instance.DarkForcePoints >= addon)
                        {
                            CostObj.alpha = 1.0f;
                            BrideButton.interactable=(true);
                            BrideText.color=(Color.white);
                        }
                        else
                        {
                            CostObj.alpha = 0.5f;
                            BrideButton.interactable=(false);
                            BrideText.color=(Color.gray);
                        }
                    }
                    else
                    {
                        BrideButton.gameObject.SetActive(false);
                    }
                    break;
                case Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED:
                            panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_CorruptedFollower_Carbon_Description"), reactTime);
                    BrideButton.gameObject.SetActive(false);
                    break;
                case Leo_Follower_Type.CCS_FOLLOWER:
                    if (_IsMeetLeo)
                        reactTime = Mathf.Floor(reactTime / 2);
                    panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_Follower_CCS_Description"), reactTime);
                    if (!_IsMeetLeo)
                    {
                        var addon = CCSFollowerPrice + wm.brideAddOnMoney * wm.BribeTimes;
                        BrideButton.gameObject.SetActive(true);
                        CostText.text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost")+ addon;
                        if (DarkForceManager.Instance.DarkForcePoints >= addon)
                        {
                            CostObj.alpha = 1.0f;
                            BrideButton.interactable=(true);
                            BrideText.color=(Color.white);
                        }
                        else
                        {
                            CostObj.alpha = 0.5f;
                            BrideButton.interactable=(false);
                            BrideText.color=(Color.gray);
                        }
                    }else
                    {
                        BrideButton.gameObject.SetActive(false);
                    }
                    break;
                case Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED:
                            panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_CorruptedFollower_CCS_Description"), reactTime);
                    BrideButton.gameObject.SetActive(false);
                    break;
                case Leo_Follower_Type.SPECIAL_FOLLOWER:
                    if (_IsMeetLeo)
                        reactTime = Mathf.Floor(reactTime / 2);
                    // The value is halved before this comparison, so meeting Leo can move a
                    // special follower from the working text to the countdown text.
                    if (reactTime <= specialFollowerWait)
                    {
                        panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_Follower_Special_Description"), reactTime);
                    }
                    else
                    {
                        panelText.text = LocalizationManager.Instance.GetText("LOC_Leo_Follower_Special_Description_Working");
                    }

                    // A special follower can be bribed only while its value is within
                    // specialFollowerWait and Leo is absent.
                    if (reactTime <= specialFollowerWait &&!_IsMeetLeo)
                    {
                        var addon = SpecialFollowerPrice + wm.brideAddOnMoney * wm.BribeTimes;
                        BrideButton.gameObject.SetActive(true);
                        CostText.text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost")+ addon;
                        if (DarkForceManager.Instance.DarkForcePoints >= addon)
                        {
                            CostObj.alpha = 1.0f;
                            BrideButton.interactable=(true);
                            BrideText.color=(Color.white);
                        }
                        else
                        {
                            CostObj.alpha = 0.5f;
                            BrideButton.interactable=(false);
                            BrideText.color=(Color.gray);
                        }
                    }
                    else
                    {
                        BrideButton.gameObject.SetActive(false);
                    }
                    break;
                case Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED:
                    // Corrupted special followers use the same working threshold but are never
                    // offered a bribe.
                    if (reactTime <= specialFollowerWait)
                    {
                        panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_CorruptedFollower_Special_Description"), reactTime);
                    }
                    else
                    {
                        panelText.text = LocalizationManager.Instance.GetText("LOC_Leo_CorruptedFollower_Special_Description_Working");
                    }

                    BrideButton.gameObject.SetActive(false);
                    break;
            }
            if(currState != BrideButton.gameObject.activeSelf)
            {
                StartCoroutine(SetLayout());
            }
        }

        /// <summary>
        /// Converts this city's follower to its corrupted variant, charges the current bribe cost
        /// and raises the price of later bribes.
        /// </summary>
        public void OnClickBride()
        {
            var wm = WorldManager.Instance as WorldManager_Scenario4;
            // The event types come from casting the follower type, and the corrupted event is the
            // follower type plus 1. Both rely on CityEventType sharing Leo_Follower_Type's
            // numbering, with each corrupted value directly after its normal one.
            wm.RemoveFromCityEvents((CityEventType)_FollowerType, cityObj.m_sourceId);
            wm.AddtoCityEvents((CityEventType)(_FollowerType+1), cityObj.m_sourceId);
            switch (_FollowerType)
            {
                case Leo_Follower_Type.AWARENESS_FOLLOWER:
                    // The normal entry is removed before the corrupted one is recruited, and the
                    // charge uses the BribeTimes shown in the popup.
                    wm.PM_LeoFollower_List[_FollowerType].Remove(cityObj.m_sourceId);
                    wm.PM_RecruitFollower(cityObj.m_sourceId, Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED);
                    DarkForceManager.Instance.DecreaseDFP(AwarenessFollowerPrice+ wm.brideAddOnMoney* wm.BribeTimes);
                    _FollowerType = Leo_Follower_Type.AWARENESS_FOLLOWER_CORRUPTED;
                    break;
                case Leo_Follower_Type.CARBON_FOLLOWER:
                    wm.PM_LeoFollower_List[_FollowerType].Remove(cityObj.m_sourceId);
                    wm.PM_RecruitFollower(cityObj.m_sourceId, Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED);                    
                    DarkForceManager.Instance.DecreaseDFP(CarbonFollowerPrice+ wm.brideAddOnMoney* wm.BribeTimes);
                    _FollowerType = Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED;
                    break;
                case Leo_Follower_Type.CCS_FOLLOWER:
                    wm.PM_LeoFollower_List[_FollowerType].Remove(cityObj.m_sourceId);
                    wm.PM_RecruitFollower(cityObj.m_sourceId, Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED);
                    DarkForceManager.Instance.DecreaseDFP(CCSFollowerPrice+ wm.brideAddOnMoney* wm.BribeTimes);
                    _FollowerType = Leo_Follower_Type.CCS_FOLLOWER_CORRUPTED;
                    break;
                case Leo_Follower_Type.SPECIAL_FOLLOWER:
                    wm.PM_LeoFollower_List[_FollowerType].Remove(cityObj.m_sourceId);
                    wm.PM_RecruitFollower(cityObj.m_sourceId, Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED);
                    DarkForceManager.Instance.DecreaseDFP(SpecialFollowerPrice+ wm.brideAddOnMoney* wm.BribeTimes);
                    _FollowerType = Leo_Follower_Type.SPECIAL_FOLLOWER_CORRUPTED;
                    break;
            }

            // Incremented after the charge, so the next bribe anywhere costs brideAddOnMoney more.
            wm.BribeTimes++;
        }

        /// <summary>
        /// Must pair with Initialize to remove the click handlers. Once cityObj is null, any
        /// further update that reads the city fails.
        /// </summary>
        public virtual void OnDestroyIcon()
        {
            cityObj = null;

            EventManager.Instance.OnClickEarth -= OnClickEarth;
            EventManager.Instance.OnClickScreen -= OnClickScreen;
        }
    }
}
