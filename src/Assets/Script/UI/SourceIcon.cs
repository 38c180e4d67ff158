/*
 * Draws and updates the screen-space billboard for one city node on the globe. Initialize caches
 * the node's world points, resets every panel and subscribes to click events, and OnDestroyIcon
 * removes those subscriptions. Each UpdateSourceIcon call projects the city to the screen and
 * fades it near the globe's edge, then scales it, refreshes the cop-vote badge, the health bar and
 * sprite, and the riot (disaster) button. Click handlers toggle the cop and city popups, and any
 * click elsewhere closes them. The root CanvasGroup alpha blocks clicks while it is zero, and
 * IsForceChangeAlpha lets the destroy fade override show and hide requests.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Assets.Script.Utilities;
using Assets.Script.Manager;
using Assets.Script.Skill;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.UI
{
    public class SourceIcon : MonoBehaviour
    {
        /// <summary>
        /// Four connector lines for the city popup. ShowCityPopup turns on exactly one of them,
        /// chosen by which quadrant the popup is placed in.
        /// </summary>
        public GameObject cityLine0;
        public GameObject cityLine1;
        public GameObject cityLine2;
        public GameObject cityLine3;
        public Image iconBack ;
        public Image icon ;
        public Image damageImage ;
        public GameObject copObj ;
        public Image copBar;
        public Image labImage;
        public GameObject buttonContainer;
        public GameObject buttonContainer2;
        public GameObject iconContainer ;
        public GameObject copContainer ;
        public GameObject cityContainer ;
        public Text cityNameText;
        public SpriteRenderer SourceSprite;
        public SpriteRenderer SourceImage;
        /// <summary>
        /// Sprite table read by _RealizeBackImage. Entries 0 to 8 are icons, indexed by size tier
        /// times three plus a pollution column. Entry 9 is the destroyed-city sprite, and entries
        /// 10 to 12 are the per-tier backgrounds, so the list needs at least 13 entries.
        /// </summary>
        public List<Sprite> newSourceIconImg;
        public bool IsShow;

        [HideInInspector]
        public GameObject SourceObj;
        public Animator populationAnim;
        public Text populationText;
        public List<GameObject> populationIcons;
        /// <summary>
        /// Result of the last _RealizeIconPosition. While it is false, UpdateIcon recomputes the
        /// position on every call, even if the camera has not moved.
        /// </summary>
        public bool needToShow;
        /// <summary>
        /// Degrees left before the city leaves the visible cone (viewAngle minus the current
        /// angle). Written only while the icon is on screen.
        /// </summary>
        public float displayIndex;
        public SourceNode source { get; private set; }

        bool _showStartButton = false;

        bool _isShowDisasterButton = false;

        GameObject destroyVfx;

        public GameObject DestroyVFX
        {
            get
            {
                return destroyVfx;
            }
        }

        public CanvasGroup IconcontainerCanvasGroup { get; private set; }
        /// <summary>
        /// True when this object is active and at least one of the icon container or the two button
        /// containers is active.
        /// </summary>
        public bool isVisible { get { return gameObject.activeSelf && (buttonContainer.activeSelf || iconContainer.activeSelf || buttonContainer2.activeSelf); } }

        public bool IsShowDisasterButton
        {
            get
            {
                return _isShowDisasterButton;
            }
        }

        /// <summary>
        /// Caches the three container RectTransforms on first use. It returns the first active one,
        /// checked in the order icon, start button, disaster button, and returns null when none is
        /// active.
        /// </summary>
        public RectTransform rectTransform {
            get {

                if (_button2RectTransform == null)
                {
                    _button2RectTransform = buttonContainer2.GetComponent<RectTransform>();
                }
                if(_buttonRectTransform == null)
                {

                    _buttonRectTransform = buttonContainer.GetComponent<RectTransform>();
                }
                if (_iconRectTransform == null)
                {
                    _iconRectTransform = iconContainer.GetComponent<RectTransform>();
                }
                RectTransform t = null;
                if (iconContainer.activeSelf)
                {
                    t = _iconRectTransform;
                }
                else if (buttonContainer.activeSelf)
                {
                    t = _buttonRectTransform;
                }
                else if (buttonContainer2.activeSelf)
                {
                    t = _button2RectTransform;
                }

                return t;
            }
        }

        /// <summary>
        /// Local offsets for the cop popup. ShowCopPopup picks the vertical and horizontal offset
        /// on the side opposite the icon's position.
        /// </summary>
        public float downY = -50f;
        public float upY = 143f;
        public float leftX = -243f;
        public float rightX = 243f;

        /// <summary>
        /// Offsets for the city popup, chosen the same way as the cop popup offsets in
        /// ShowCityPopup.
        /// </summary>
        public float cityDownY = -50f;
        public float cityUpY = 143f;
        public float cityLeftX = -243f;
        public float cityRightX = 243f;
        /// <summary>
        /// FOV seen on the last position update. A change in it forces UpdateIcon to reposition the
        /// icon.
        /// </summary>
        float lastCameraFov;
        public bool IsForceChangeAlpha { get; private set; }
        public float panelScale = 0.8f;
        public float ZOffset = 0.1f;
        public float AnimateStartDeLay = 0.5f;
        public float TextAnimationSpeed = 2;
        public Color preCastShinningStart = Color.red * 0.5f;
        public Color preCastShinningEnd = Color.red;
        public float preCastShinningSpeed = 4;
        /// <summary>
        /// Game time at which PlayPopUpAnim was called, or -1 when no population popup is pending.
        /// </summary>
        int showPopupGameTime = -1;
        /// <summary>
        /// City position lifted ZOffset away from the Earth centre, then projected to the screen
        /// each time the icon is placed.
        /// </summary>
        Vector3 sourceObjPoint = new Vector3();

        Vector3 vectorEarthToSource = new Vector3();
        Vector3 vectorEarthToCamera = new Vector3();
        /// <summary>
        /// Last game tick recorded by _UpdatePerPeriod. A value of -1 means none has been recorded
        /// yet.
        /// </summary>
        int _lastUpdateGameTime = -1;
        CanvasGroup canvasGroup;

        /// <summary>
        /// Length of each destroy fade, measured in TimeManager delta-time units.
        /// </summary>
        float _destroyFadeTime = 2.0f;
        float startSize = 1.0f;
        float startAlpha = 1.0f;
        float shelterStartSize = 1.0f;
        float shelterStartAlpha = 1.0f;

        /// <summary>
        /// Cop-vote reaction currently shown for this city, or null. _UpdateCopInform sets it and
        /// clears it.
        /// </summary>
        WorldReactionData wData;
        RectTransform iconRect;
        RectTransform iconBackRect;
        RectTransform damageImageRect;
        Sprite currentUsedImage;

        bool _IsCopShow = false;
        bool _IsCityShow = false;
        Animator copCompleteAnim;

        RectTransform _iconRectTransform;
        RectTransform _buttonRectTransform;
        RectTransform _button2RectTransform;

        [HideInInspector]
        public Bounds bounds;
        /// <summary>
        /// Root alpha captured when the destroy fade-out starts. The fade-in ramps back up to this
        /// value.
        /// </summary>
        float _initAlpha = 0;
        float _iconAlpha;
        public ParticleSystem labVfx;

        [SerializeField]
        GameObject _shelterObj;
        GameObject _shelterIconObj;
        Image _shelterCountDownImage;

        [SerializeField]
        Animation _shelterOpen;
        GameObject _shelterVfx;
        /// <summary>
        /// While true, the health bar previews the HP left after nPrecastDamageValue, and the
        /// damage layer blinks.
        /// </summary>
        bool bIsPrecastDamage = false;
        int nPrecastDamageValue = 0;
        public RectTransform hp_bg;
        public Image hp_value_green;
        public Image hp_value_damage;
        public RectTransform hp;
        /// <summary>
        /// Public per-frame entry point. All of the work is done in UpdateIcon.
        /// </summary>
        public void UpdateSourceIcon()
        {
            UpdateIcon();
        }

        /// <summary>
        /// Must run before any update or click handler, because it fills in source, canvasGroup and
        /// the cached rects that they use.
        /// </summary>
        public void Initialize()
        {
            // (EarthCenter - position).normalized points toward the centre, so subtracting it
            // moves the point ZOffset outward. The icon anchors slightly above the surface.
            sourceObjPoint = SourceObj.transform.position - (CameraControl.Instance.EarthCenterPosition - SourceObj.transform.position).normalized * ZOffset;
            // Both vectors are cached once here. If SourceObj moves, the visibility test keeps
            // using the old position until Initialize runs again.
            vectorEarthToSource = SourceObj.transform.position - CameraControl.Instance.EarthCenterPosition;

            IsForceChangeAlpha = false;
            _showStartButton = false;
            _isShowDisasterButton = false;
			_IsCopShow = false;
            _IsCityShow = false;
            // Every optional panel starts hidden, and UpdateIcon turns the relevant ones back on.
            labImage.gameObject.SetActive(false);
            SourceSprite.gameObject.SetActive(false);
            buttonContainer.SetActive (false);
            buttonContainer2.SetActive(false);
            copContainer.SetActive(false);
            cityContainer.SetActive(false);
            copObj.SetActive(false);
            damageImage.gameObject.SetActive(false);

            // SourceObj must carry a SourceNode, whose id also builds the localisation key for the
            // city name.
            source = SourceObj.GetComponent<SourceNode>();
            cityNameText.text = LocalizationManager.Instance.GetText("LOC_City_" + source.m_sourceId);
            // Hides the node's own mesh so that only this icon represents the city on screen.
            if (SourceObj.GetComponent<MeshRenderer>().enabled)
            {
                SourceObj.GetComponent<MeshRenderer>().enabled = false;
            }
            // Resets the tick marker so that _UpdatePerPeriod does not skip the first tick.
            _lastUpdateGameTime = -1;

            // Looks up the shelter parts by child path. The shelter methods below use these
            // references.
            if (_shelterObj != null)
            {
                _shelterVfx = _shelterObj.transform.FindChild("shelterVfx").gameObject;
                _shelterIconObj = _shelterObj.transform.FindChild("shelterImg").gameObject;
                _shelterCountDownImage = _shelterObj.transform.FindChild("shelterImg/Foreground").GetComponent<Image>();
            }

            // The root group gates every click handler, which ignore input while its alpha is
            // zero.
            canvasGroup = GetComponent<CanvasGroup>();
            IconcontainerCanvasGroup = iconContainer.GetComponent<CanvasGroup>();
            // Restores the shelter state: a running countdown resumes its fill display, and a
            // finished shelter on a surviving city replays its open animation and registers the
            // city event again.
            if (source.ShelterCountDown > 0)
            {
                StartBuildShelter();
            }
            else if (source.IsShelterBuilt && !source.GetIsDestroyed())
            {
                CompletBuildShelter();
            }

            // Caches components that the per-frame methods use, so they are not fetched on every
            // update.
            copCompleteAnim = copObj.GetComponent<Animator>();
            iconRect = icon.GetComponent<RectTransform>();
            iconBackRect = iconBack.GetComponent<RectTransform>();
            damageImageRect = damageImage.GetComponent<RectTransform>();

            // Both subscriptions are removed in OnDestroyIcon. Skipping that call leaves handlers
            // attached to the global EventManager.
            EventManager.Instance.OnClickEarth += OnClickEarth;
            EventManager.Instance.OnClickScreen += OnClickScreen;
        }

        /// <summary>
        /// Clicks on this icon's own children or on an object tagged TimeBoard keep the popups
        /// open. Any other click, including one that hit no object, closes both popups.
        /// </summary>
        protected void OnClickScreen(object sender, ScreenClickEventArgs args)
        {
            if (args.onClickGameObj != null)
            {
                if (args.onClickGameObj.transform.IsChildOf(transform) || args.onClickGameObj.tag == "TimeBoard")
                {
                    return;
                }
            }

            HideCopPopup ();
            HideCityPopup();
        }

        /// <summary>
        /// Any click on the globe closes both popups.
        /// </summary>
        protected void OnClickEarth(System.Object obj, EarthClickEventArgs args)
        {
            HideCopPopup();
            HideCityPopup();
        }

        /// <summary>
        /// Records the current game tick and returns early when it has already been seen in this
        /// tick.
        /// </summary>
        void _UpdatePerPeriod()
        {
            if (_lastUpdateGameTime == TimeManager.Instance.gameTime)
            {
                return;
            }

            _lastUpdateGameTime = TimeManager.Instance.gameTime;
        }


        /// <summary>
        /// Fill grows as the countdown falls. For example, countdownTurn 3 with maxCountdown 12
        /// gives 1 - 0.25 = 0.75.
        /// </summary>
        void _UpdateCopPanelInform()
        {
            copBar.fillAmount = 1f - (float)(wData.countdownTurn)/(float)(wData.maxCountdown);
        }

        /// <summary>
        /// Ignored while the icon is fully transparent, and during a sequence unless world
        /// reactions are clickable. Otherwise each click toggles the cop popup.
        /// </summary>
        public void OnClickCOP()
        {
            if (canvasGroup.alpha == 0f)
            {
                return;
            }
            if (WorldManager.Instance.IsSequenceStart && !WorldManager.Instance.CanClickWorldReaction)
            {
                return;
            }
            if (_IsCopShow)
            {
				HideCopPopup ();
			}
			else
			{
				ShowCopPopup ();
			}
        }

        /// <summary>
        /// Closes the description popup and the HUD description panel first, so that two
        /// descriptions are not open at once.
        /// </summary>
        void ShowCopPopup()
        {
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false);
            Panel_InGameHUD panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (panel != null)
            {
                panel.DeactiveDescriptionPanel();
            }

            // Places the popup on the side opposite the icon. An icon at local (100, 50) is above
            // y 20 and right of 0, so the popup goes to (leftX, downY) = (-243, -50).
            Vector3 containterLocalPos = copContainer.transform.localPosition;
            if (transform.localPosition.y > 20)
            {
                containterLocalPos.y = downY;
            }
            else
            {
                containterLocalPos.y = upY;
            }
            if (transform.localPosition.x > 0)
            {
                containterLocalPos.x = leftX;
            }
            else
            {
                containterLocalPos.x = rightX;
            }
            copContainer.transform.localPosition = containterLocalPos;

            // The flag is set before activation because _RealizeIconSize and _RealizeIconPosition
            // read it to scale and fade the popup.
            _IsCopShow = true;
            if (!copContainer.activeSelf)
            {
                copContainer.SetActive(true);
			}
		}

        public void HideCopPopup()
        {
            _IsCopShow = false;

            if (copContainer.activeSelf)
            {
                copContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Closes the other description panels first, the same way ShowCopPopup does.
        /// </summary>
        void ShowCityPopup()
        {
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false);
            Panel_InGameHUD panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (panel != null)
            {
                panel.DeactiveDescriptionPanel();
            }
            Vector3 containterLocalPos = cityContainer.transform.localPosition;
            // Builds a two-bit quadrant code: +2 when the popup sits above the icon and +1 when it
            // sits to the left. For example, an icon at (-30, 10) gets the popup above and to the
            // right, which gives 2 and turns on cityLine2.
            int lineOffset = 0;
            if (transform.localPosition.y > 20)
            {
                containterLocalPos.y = cityDownY;
            }
            else
            {
                containterLocalPos.y = cityUpY;
                lineOffset += 2;
            }
            if (transform.localPosition.x > 0)
            {
                containterLocalPos.x = cityLeftX;
                lineOffset++;
            }
            else
            {
                containterLocalPos.x = cityRightX;
            }
            // All four lines are cleared first so that only the one chosen by the switch stays
            // visible.
            cityLine0.SetActive(false);
            cityLine1.SetActive(false);
            cityLine2.SetActive(false);
            cityLine3.SetActive(false);
            switch (lineOffset)
            {
                case 0: cityLine0.SetActive(true); break;
                case 1: cityLine1.SetActive(true); break;
                case 2: cityLine2.SetActive(true); break;
                case 3: cityLine3.SetActive(true); break;
            }
            cityContainer.transform.localPosition = containterLocalPos;

            _IsCityShow = true;
            if (!cityContainer.activeSelf)
            {
                cityContainer.SetActive(true);
            }
        }

        public void HideCityPopup()
        {
            _IsCityShow = false;

            if (cityContainer.activeSelf)
            {
                cityContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Returns false before Initialize has set canvasGroup.
        /// </summary>
        public bool IsIconCanvasVisible()
        {
            if (canvasGroup != null)
            {
                return canvasGroup.alpha > 0f;
            }
            return false;
        }

        /// <summary>
        /// Starts the destroy fade-out or fade-in coroutine. The fade-in restores the alpha
        /// captured by the fade-out, so the two are expected to run as a pair in that order.
        /// </summary>
        public void OnFadeForDestroyVFX(bool isFadeOut)
        {
			Animator anim = GetComponent<Animator>();
            if (isFadeOut)
            {
                StartCoroutine(_DestroyFadeOut());
            }
            else
            {
                StartCoroutine(_DestroyFadeIn());
            }
        }

        /// <summary>
        /// Setting IsForceChangeAlpha makes OnShowHideSourceIconCanvas ignore requests until the
        /// fade-in finishes. Alpha falls linearly: from 1, it is 0.75 after 0.5 time units and
        /// reaches 0 at _destroyFadeTime.
        /// </summary>
        IEnumerator _DestroyFadeOut()
		{
            IsForceChangeAlpha = true;
            _initAlpha = canvasGroup.alpha;
            float timeCnt = 0;
            while (timeCnt < _destroyFadeTime)
            {
                timeCnt += TimeManager.Instance.deltaTime;
                float interval = (1f - timeCnt / _destroyFadeTime) < 0f ? 0f : (1f - timeCnt / _destroyFadeTime);
                canvasGroup.alpha = _initAlpha * interval;
                yield return null;
            }
            // Sets exactly zero after the loop, whatever the size of the last time step.
            canvasGroup.alpha = 0;
		}

        /// <summary>
        /// Hides the damage overlay, then ramps the root alpha from 0 back up to _initAlpha. If no
        /// fade-out set _initAlpha, it is still 0 and the icon stays invisible.
        /// </summary>
        IEnumerator _DestroyFadeIn()
        {
            damageImage.gameObject.SetActive(false);

            float timeCnt = 0;
            while (timeCnt < _destroyFadeTime)
            {
                timeCnt += TimeManager.Instance.deltaTime;
                float interval = (timeCnt / _destroyFadeTime) < 0f ? 0f : (timeCnt / _destroyFadeTime);
                canvasGroup.alpha = _initAlpha * interval;
                yield return null;
            }
            canvasGroup.alpha = _initAlpha;
            // Clearing the flag here hands alpha control back to OnShowHideSourceIconCanvas.
            IsForceChangeAlpha = false;
        }

		/// <summary>
		/// Ignored while a destroy fade is running. Hiding also sets the city's CO2 cloud effect to
		/// alpha 0, so the effect does not stay visible without its icon.
		/// </summary>
		public void OnShowHideSourceIconCanvas(bool isShow)
		{
			if (IsForceChangeAlpha)
			{
				return;
			}

			if (canvasGroup != null)
			{
				canvasGroup.alpha = isShow ? 1 : 0f;
			}

			if (!isShow && source.CO2EffectBehaviour.CO2VFX != null)
			{
				source.CO2EffectBehaviour.CO2VFX.UpdateCloudVFXAlpha(0f);
			}
		}

		/// <summary>
		/// Toggles raycast blocking and interactability together, so the icon can stay visible
		/// while taking no input.
		/// </summary>
		public void OnSwitchSourceIconCanvasBlock(bool isTurnOn)
		{
			if (canvasGroup != null)
			{
				canvasGroup.blocksRaycasts = isTurnOn;
				canvasGroup.interactable = isTurnOn;
			}
		}

        /// <summary>
        /// The sound plays on every call, but the effect is spawned only once per icon, while
        /// destroyVfx is still null.
        /// </summary>
        public void OnCreateCityDestroyVFX()
        {
            SoundManager.PlaySFXOnCap("item_city_destroy", "Disasters");
            if (destroyVfx == null)
            {
                destroyVfx = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.VFX_CITY_DESTROY);

                // Parents the pooled effect to the city at zero offset and unit scale, then points
                // its forward axis at the Earth centre.
                destroyVfx.transform.SetParent(source.transform);
                destroyVfx.transform.localPosition = Vector3.zero;
                destroyVfx.transform.localScale = Vector3.one;
                destroyVfx.transform.LookAt(GameConstConfig.earthcenter);

                // cross(up, origin) is a tangent at the city that runs along its latitude line.
                // The effect is rolled about its forward axis so that its up vector matches this
                // tangent.
                Vector3 origin = source.transform.position - GameConstConfig.earthcenter;
                Vector3 normalVector = Vector3.up;
               
                Vector3 normalzedV = Vector3.Cross(normalVector, origin);

                Vector3 now = destroyVfx.transform.up;

                float angle = Vector3.Angle(normalzedV, now);

                // Vector3.Angle has no sign, so the direction of the roll comes from which side of
                // origin the cross product of the two vectors falls on.
                float c = (Vector3.Dot(Vector3.Cross(now, normalzedV), origin) < 0f) ? 1f : -1f;

                destroyVfx.transform.Rotate(Vector3.forward, angle * c, Space.Self);

                destroyVfx.SetActive(true);

                VFXCityDestroy destroyEffect = destroyVfx.GetComponent<VFXCityDestroy>();
                if (destroyEffect != null)
                {
                    destroyEffect.Initialize(this);
                }

                // Applies the world's current play speed to the new effect, so it runs at the same
                // rate as the rest of the simulation.
                WorldManager.Instance.InitializeObjectPlaySpeed(destroyVfx);
            }
        }

        /// <summary>
        /// Non-positive increases are ignored. The icon count rounds up: an increase of 250 with a
        /// PopulationIconValue of 100 shows 3 icons. The animation itself starts 1 to 5 ticks later
        /// from UpdateIcon.
        /// </summary>
        public void PlayPopUpAnim(int increaseNumber)
        {
            if (increaseNumber <= 0)
                return;
            showPopupGameTime = TimeManager.Instance.gameTime;
            populationText.text = "+";
            populationText.gameObject.SetActive(true);
            float iconNumber = Mathf.CeilToInt(increaseNumber / (float)WorldManager.Instance.GlobalTable.PopulationIconValue);
            for (int i = 0; i < populationIcons.Count; i++)
            {
                if (i < iconNumber)
                    populationIcons[i].SetActive(true);
                else
                    populationIcons[i].SetActive(false);
            }
        }

        /// <summary>
        /// Clears the pending marker so that UpdateIcon starts the animation only once. Destroyed
        /// cities never play it.
        /// </summary>
        void OnPlayPopUpAnim()
        {
            showPopupGameTime = -1;
            if (!source.GetIsDestroyed())
            {
                populationAnim.gameObject.SetActive(true);
                populationAnim.SetBool("Play", true);
            }
        }

        /// <summary>
        /// Swaps the city icon for the start button. While _showStartButton is set, UpdateIcon
        /// skips _RealizeBackImage, so the icon is not re-enabled.
        /// </summary>
        public void ShowStartButton()
        {
            _showStartButton = true;
            buttonContainer.SetActive(true);
            iconContainer.SetActive (false);

        }

        public void HideStartButton()
        {
            _showStartButton = false;
            buttonContainer.SetActive(false);
        }

        public void OnClickStartButton()
        {
        }

        /// <summary>
        /// When wars trigger automatically, the riot is generated at once and no button is shown.
        /// </summary>
        public void ShowDisasterButton()
        {
            if(DisasterManager.Instance.IsAutoTriggerWar())
            {
                source.GenerateRiot();
                return;
            }
            _isShowDisasterButton = true;
            buttonContainer2.SetActive(true);

            string color = string.Empty;
            // When dark-force points are below the war cost, the cost is shown in red and the
            // button is disabled. The button container must contain a child named costText.
            if(DarkForceManager.Instance.DarkForcePoints < DisasterManager.Instance.GetWarTriggerCost())
            {
                color = "#ff0000ff";
                buttonContainer2.GetComponentInChildren<Button>().interactable = false;
            }
            else
            {
                color = "#ffffffff";
                buttonContainer2.GetComponentInChildren<Button>().interactable = true;
            }

            buttonContainer2.transform.Find("costText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost") + " <color=\"" + color + "\">" + DisasterManager.Instance.GetWarTriggerCost() + "</color>";
        }

        public void HideDisasterButton()
        {
            _isShowDisasterButton = false;
            buttonContainer2.SetActive(false);
        }

        /// <summary>
        /// Repeats the cost and enable refresh from ShowDisasterButton. UpdateIcon calls it every
        /// update while the button is shown, so the state follows the current points.
        /// </summary>
        public void OnUpdateDisasterButtonInf()
        {
            string color = string.Empty;
            if (DarkForceManager.Instance.DarkForcePoints < DisasterManager.Instance.GetWarTriggerCost())
            {
                color = "#ff0000ff";
                buttonContainer2.GetComponentInChildren<Button>().interactable = false;
            }
            else
            {
                color = "#ffffffff";
                buttonContainer2.GetComponentInChildren<Button>().interactable = true;
            }

            buttonContainer2.transform.Find("costText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_DisasterPage_Cost") + " <color=\"" + color + "\">" + DisasterManager.Instance.GetWarTriggerCost() + "</color>";
        }

        /// <summary>
        /// Ignored while the icon is transparent or a sequence is running.
        /// </summary>
        public void OnClickDisasterButton()
        {
            if (canvasGroup.alpha == 0f)
            {
                return;
            }
            if(WorldManager.Instance.IsSequenceStart)
            {
                return;
            }


            // Triggers a riot in every city of this region whose icon currently shows the button,
            // and hides each button where GenerateRiot succeeds. GetSourceIconDic must contain an
            // entry for every city id in the region.
            int regionId = source.GetBelongRegionId();
            Region r = WorldManager.Instance.TryGetRegionByRegionId(regionId);
            Panel_SourceBillboard billboardPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            if (r != null && billboardPanel != null)
            {
                foreach (SourceNode sn in r.sourceNodeDictionary.Values)
                {
                    SourceIcon sIcon = billboardPanel.GetSourceIconDic[sn.m_sourceId];
                    if (sIcon.IsShowDisasterButton)
                    {
                        if(sn.GenerateRiot())
                        {
                            sIcon.HideDisasterButton();
                        }
                    }
                }
            }


            // The cost is deducted once per click, not once per city, and only when the points
            // cover it and enhanced conflict is off. In enhanced mode the riots are free.
            if(DarkForceManager.Instance.DarkForcePoints >= DisasterManager.Instance.GetWarTriggerCost() || GameSettings.Instance.IsEnhanceHumanConflict)
            {
                if(!GameSettings.Instance.IsEnhanceHumanConflict)
                    DarkForceManager.Instance.DecreaseDFP(DisasterManager.Instance.GetWarTriggerCost());
            }

            // The counter increments on every click that gets past the early returns, whatever the
            // outcome of the riots.
            DisasterManager.Instance.ManualTriggerRiotCount++;

        }

        /// <summary>
        /// Ignored while the icon is transparent or a sequence is running. Otherwise each click
        /// toggles the city popup.
        /// </summary>
        public void OnClickSourceIcon()
        {
            if (canvasGroup.alpha == 0f)
            {
                return;
            }
            if(WorldManager.Instance.IsSequenceStart)
            {
                return;
            }
            if (_IsCityShow)
            {
                HideCityPopup();
            }
            else
            {
                ShowCityPopup();
            }
        }

        public GameObject shelterVfx
        {
            get { return _shelterVfx; }
        }
        public GameObject shelterObj
        {
            get { return _shelterObj; }
        }

        /// <summary>
        /// Stores the preview damage. _RealizeBackImage then sizes the green bar to HP minus this
        /// value, and UpdateIcon blinks the damage layer behind it.
        /// </summary>
        public void PrecastDamage(int precastDamageValue)
        {
            bIsPrecastDamage = true;
            hp_value_damage.gameObject.SetActive(true);

            nPrecastDamageValue = precastDamageValue;

        }

        /// <summary>
        /// Turns off the preview. The next _RealizeBackImage restores the bar to full HP and 0.85
        /// alpha.
        /// </summary>
        public void ExitPrecastDamage()
        {
            bIsPrecastDamage = false;
            hp_value_damage.gameObject.SetActive(false);
        }

        /// <summary>
        /// A positive countdown only updates the fill, while zero or less completes the shelter.
        /// The fill reads source.ShelterCountDown rather than the argument: 2 left of a build time
        /// of 8 gives 0.75.
        /// </summary>
        public void UpdateShelterVFX(int countDown)
        {
            if (_shelterObj != null)
            {
                if (countDown > 0)
                {
                    _shelterCountDownImage.fillAmount = 1f - (float)source.ShelterCountDown / (float)WorldManager.Instance.GlobalTable.ShelterBuildTime;

                }
                else
                {
                    CompletBuildShelter();
                }
            }
        }

        /// <summary>
        /// Shows the countdown icon without the shelter effect. The fill uses the same formula as
        /// UpdateShelterVFX.
        /// </summary>
        public void StartBuildShelter()
        {
            _shelterObj.SetActive(true);
            _shelterIconObj.SetActive(true);
            _shelterVfx.SetActive(false);
            _shelterCountDownImage.fillAmount = 1f - (float)source.ShelterCountDown / (float)WorldManager.Instance.GlobalTable.ShelterBuildTime;
        }

        /// <summary>
        /// Marks the node's shelter as built, then queues the open animation followed by the idle
        /// loop, so the idle starts only after opening finishes.
        /// </summary>
        public void CompletBuildShelter()
        {
            source.IsShelterBuilt = true;
            _shelterObj.SetActive(true);
            _shelterVfx.SetActive(true);
            _shelterOpen.enabled = true;
            _shelterOpen.PlayQueued("anim_shelter_open");
            _shelterOpen.PlayQueued("anim_shelter_idel");
            WorldManager.Instance.AddtoCityEvents(CityEventType.SHELTER, source.m_sourceId);
        }

        /// <summary>
        /// Stops the animation, hides the shelter and removes its city event, which reverses what
        /// CompletBuildShelter registered.
        /// </summary>
        public void StopBuildShelter()
        {
            _shelterOpen.enabled = false;
            _shelterObj.SetActive(false);
            WorldManager.Instance.RemoveFromCityEvents(CityEventType.SHELTER, source.m_sourceId);
        }

        /// <summary>
        /// Repositions the icon only when the camera direction or FOV has changed, the icon was
        /// hidden last time, or the camera is shaking. Otherwise the last placement is reused.
        /// </summary>
        void UpdateIcon()
        {
            if (vectorEarthToCamera != CameraControl.Instance.vectorEarthToCamera
                || lastCameraFov != CameraControl.Instance.targetCamera.fieldOfView
                || (!needToShow) || CameraControl.Instance.IsInCameraShake
                )
            {
                vectorEarthToCamera = CameraControl.Instance.vectorEarthToCamera;
                lastCameraFov = CameraControl.Instance.targetCamera.fieldOfView;
                needToShow = _RealizeIconPosition();
            }
            
            // The lab effect follows the icon's scale and the container's alpha, and it is turned
            // off while the icon is off screen.
            if (labImage.gameObject.activeSelf)
            {
                if (needToShow)
                {
                    if (!labVfx.gameObject.activeSelf)
                    {
                        labVfx.gameObject.SetActive(true);
                    }
                    labVfx.startSize = transform.localScale.x * startSize;

                    Color c = labVfx.startColor;
                    c.a = IconcontainerCanvasGroup.alpha * startAlpha;
                    labVfx.startColor = c;
                }
                else
                {
                    labVfx.gameObject.SetActive(false);
                }
            }

            // Once off screen, any running population animation is stopped and its alpha reset for
            // next time. Everything below is skipped until the icon is visible again.
            if (!needToShow)
            {
                if (populationAnim.gameObject.activeSelf)
                {
                    populationAnim.SetBool("Play", false);
                    populationAnim.gameObject.SetActive(false);
                    populationAnim.gameObject.GetComponent<CanvasGroup>().alpha = 1;
                }
                return;
            }

            _RealizeIconSize();
            _UpdateCopInform();
            if(!_showStartButton)
				_RealizeBackImage();
            
            // The riot button qualifies when the city's HP is vulnerable for war, no riot has been
            // generated yet, and the game phase allows riots.
            bool isShow = DisasterManager.Instance.CheckVulnerableHPForWar(source.m_sourceId) && !source.RiotGenerated;
            isShow &= DisasterSequenceManager.Instance.IsGamePhaseQualified(EDisasterType.RIOT);
            // With human conflict enabled, a living city that is not already influenced gets the
            // button, and in enhanced mode it is clicked immediately. An existing button is then
            // hidden, auto-triggered or refreshed on each update.
            if(GameSettings.Instance.IsEnableHumanConflict)
            {
                if (isShow)
                {
                    if (!source.GetIsDestroyed() && !source.HumanConflictInfluenced)
                    {
                        if (!_isShowDisasterButton)
                        {
                            ShowDisasterButton();

                            if(GameSettings.Instance.IsEnhanceHumanConflict)
                            {
                                OnClickDisasterButton();
                            }
                        }
                    }


                    if (_isShowDisasterButton)
                    {
                        if (source.GetIsDestroyed() || source.HumanConflictInfluenced)
                        {
                            HideDisasterButton();
                        }
                        else if (DisasterManager.Instance.IsAutoTriggerWar())
                        {
                            source.GenerateRiot();
                            HideDisasterButton();
                        }
                        else
                        {
                            OnUpdateDisasterButtonInf();
                        }
                    }
                }
                else
                {
                    if (_isShowDisasterButton)
                    {
                        HideDisasterButton();
                    }
                }
            }
            else
            {
                // With human conflict disabled, a shown button is hidden only while the riot
                // conditions hold.
                if(isShow)
                {
                    if (_isShowDisasterButton)
                    {
                        HideDisasterButton();
                    }
                }
            }
            

            // Fires once, on the first update that falls 1 to 5 ticks after PlayPopUpAnim.
            // OnPlayPopUpAnim resets the marker, so the animation does not fire again.
            if (showPopupGameTime != -1)
            {
                int curgameTime = TimeManager.Instance.gameTime - showPopupGameTime;
                if (curgameTime >= 1 && curgameTime <= 5)
                {
                    OnPlayPopUpAnim();
                }
            }

            // When the animation has faded its own group to 0, it is deactivated and its alpha
            // reset to 1 for next time. If it has dropped back to EmptyState, it is told to play
            // again.
            if (populationAnim.gameObject.activeSelf)
            {
                if (populationAnim.gameObject.GetComponent<CanvasGroup>().alpha == 0)
                {
                    populationAnim.SetBool("Play", false);
                    populationAnim.gameObject.SetActive(false);
                    populationAnim.gameObject.GetComponent<CanvasGroup>().alpha = 1;
                }
                else if (populationAnim.GetCurrentAnimatorStateInfo(0).IsName("EmptyState"))
                {
                    populationAnim.SetBool("Play", true);
                }
            }

            if(bIsPrecastDamage)
            {
                // |sin(t * speed)| runs from 0 to 1 twice per sine cycle. With a speed of 4, the
                // colour blinks every π/4 ≈ 0.785 s between preCastShinningStart and
                // preCastShinningEnd.
                float interval = Mathf.Abs(Mathf.Sin(Time.timeSinceLevelLoad * preCastShinningSpeed));
                Color diff = (preCastShinningEnd - preCastShinningStart) * interval;
                hp_value_damage.color = preCastShinningStart + diff;
            }
        }

        /// <summary>
        /// Tracks one cop reaction held by this city. When it leaves the active list, the success
        /// or fail animation plays, the badge is hidden after 2.5 s, and tracking resets.
        /// </summary>
        void _UpdateCopInform()
        {

            bool activeFlag = false;
            if (wData != null&& !WorldManager.Instance.activeReactionList.Contains(wData))
            {
                if (copCompleteAnim != null)
                {
                    if (wData.result == WorldReactionData.ResultType.SUCCESS)
                    {
                        copCompleteAnim.SetTrigger("success");
                    }
                    else
                    {
                        copCompleteAnim.SetTrigger("fail");
                    }
                }

                StartCoroutine(HideCopIconContainer());
                wData = null;
            }
            if (wData != null)
            {
                activeFlag = true;
                _UpdateCopPanelInform();

            }
            else if (wData == null && WorldManager.Instance.activeReactionList.Count > 0)
            {
                // The loop does not stop at the first match, so when several cop reactions name
                // this city, the last one in the list is kept.
                for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++)
                {
                    WorldReactionData data = WorldManager.Instance.activeReactionList[i];
                    if (data.type == WorldReactionType.COP_VOTE || data.type == WorldReactionType.COP_SCENARIO3)
                    {
                        if (data.holdCityId == source.m_sourceId)
                        {
                            wData = data;
                            activeFlag = true;
                            _UpdateCopPanelInform();
                        }
                    }
                }
            }

            // The badge is only activated here. Deactivation happens in HideCopIconContainer after
            // the result animation.
            if (activeFlag && copObj.activeSelf != activeFlag)
            {
                copObj.SetActive(activeFlag);
            }

            // When no reaction is active, the cop popup is closed.
            if (!activeFlag)
            {
                HideCopPopup();
            }
        }

        /// <summary>
        /// WaitForSeconds uses Unity's scaled time, which gives the result animation time to play
        /// before the badge disappears.
        /// </summary>
        IEnumerator HideCopIconContainer()
        {
            yield return new WaitForSeconds(2.5f);
            copObj.SetActive(false);
        }

        /// <summary>
        /// Picks a size tier from the city's initial HP. Up to CityState1 is tier 0, up to
        /// CityState2 is tier 1, and anything above is tier 2. Each tier has its own bar scale.
        /// </summary>
        void _RealizeBackImage()
        {
            int imageType = 0;

            float cityHpScale = 0;
            float sourceScale = 1;
            float bgWidthScale = 0.88f;

            float initHp = source.CityInitHealthPoint;
            if (initHp <= WorldManager.Instance.CityState1)
            {
                //level 0 scene
                imageType = 0;
                cityHpScale = 0.44f;
                sourceScale = 0.97f;
            }
            else if (initHp <= WorldManager.Instance.CityState2)
            {
                //level 1 scene
                imageType = 1;
                cityHpScale = 0.38f;
                sourceScale = 0.98f;
            }
            else
            {
                //level 2 scene
                imageType = 2;
                cityHpScale = 0.35f;
                sourceScale = 0.98f;
            }

            if (!source.GetIsDestroyed())
            {
                // The lab marker shows only for cities in the lab list. UpdateIcon drives the lab
                // particle effect from it.
                if(WorldManager.Instance.PM_GetLeoLabList().Contains(source.m_sourceId))
                {
                    if(!labImage.gameObject.activeSelf)
                        labImage.gameObject.SetActive (true);
                }
                else
                {
                    labImage.gameObject.SetActive (false);
                }
                if (!iconContainer.activeSelf)
                    iconContainer.SetActive(true);
                float hurtPercent = source.GetCityPollutionPercent();
                hurtPercent = 0f;
                // The sprite index is the pollution column (0, 1 or 2) plus three times the tier.
                // For example, tier 1 in the middle column uses entry 4, with background entry 11.
                if (hurtPercent < WorldManager.Instance.threshold_YellowCityIcon)
                {
                    currentUsedImage = newSourceIconImg[0 + imageType*3];
                }
                else if (hurtPercent < WorldManager.Instance.threshold_RedCityIcon)
                {
                    currentUsedImage = newSourceIconImg[1 + imageType*3];
                }
                else
                {
                    currentUsedImage = newSourceIconImg[2 + imageType*3];
                }
                // Sprite and sizes are rewritten only when the sprite changes, which avoids
                // resizing the layout on every update.
                if (icon.sprite != currentUsedImage)
                {
                    icon.sprite = currentUsedImage;
                    iconBack.sprite = newSourceIconImg[10 + imageType];
                    iconRect.sizeDelta = new Vector2(currentUsedImage.rect.width, currentUsedImage.rect.height);
                    iconBackRect.sizeDelta = new Vector2(currentUsedImage.rect.width, currentUsedImage.rect.height);
                }

                float fillawareness = 0f;
                Color bgColor = hp_bg.GetComponent<Image>().color;
                Color greenColor = hp_value_green.color;

                // Normally the green bar and the damage layer both show HP / initHp at 0.85 alpha.
                // In preview mode the green bar shows (HP - damage) / initHp, for example (80 -
                // 30) / 100 = 0.5. The damage layer keeps its last fill, which exposes the part
                // that would be lost.
                if(!bIsPrecastDamage)
                {
                    fillawareness = source.CityHealthPoint / initHp;
                    hp_bg.GetComponent<Image>().color = new Color(bgColor.r,bgColor.g,bgColor.b,0.85f);
                    hp_value_green.color = new Color(greenColor.r, greenColor.g, greenColor.b, 0.85f);
                    hp_value_damage.fillAmount = fillawareness;
                }
                else
                {
                    fillawareness = ((float)source.CityHealthPoint - (float)nPrecastDamageValue) / initHp;

                    hp_bg.GetComponent<Image>().color = new Color(bgColor.r, bgColor.g, bgColor.b, 1f);
                    hp_value_green.color = new Color(greenColor.r, greenColor.g, greenColor.b, 1f);
                }

                float imgWidth = currentUsedImage.rect.width;
                float imgHeight = currentUsedImage.rect.height;


                // Raises the bar by 13 per tier (25, 38, 51), so it sits above taller sprites.
                hp.anchoredPosition = new Vector2(hp.anchoredPosition.x, imageType*13+25);

                // The background spans 0.88 of the sprite width and both bars span 0.75. The
                // damage layer copies the green bar's size so that the two overlap exactly.
                hp_bg.sizeDelta = new Vector2(imgWidth*bgWidthScale, hp_bg.rect.height);
                hp_value_green.GetComponent<RectTransform>().sizeDelta = new Vector2(imgWidth*0.75f, hp_value_green.GetComponent<RectTransform>().sizeDelta.y);
                hp_value_damage.GetComponent<RectTransform>().sizeDelta = hp_value_green.GetComponent<RectTransform>().sizeDelta;

                if (fillawareness != hp_value_green.fillAmount)
                {
                    hp_value_green.fillAmount = fillawareness;
                }
            }
            else
            {
                // A destroyed city uses entry 9 for both icon and background at full fill, and its
                // health bar is hidden.
                labImage.gameObject.SetActive(false);
                if (!iconContainer.activeSelf)
                    iconContainer.SetActive(true);
                currentUsedImage = newSourceIconImg[9];
                if (icon.sprite != currentUsedImage)
                {
                    icon.sprite = currentUsedImage;
                    iconBack.sprite = currentUsedImage;
                    iconRect.sizeDelta = new Vector2(currentUsedImage.rect.width, currentUsedImage.rect.height);
                    iconBackRect.sizeDelta = new Vector2(currentUsedImage.rect.width, currentUsedImage.rect.height);
                }
                if (icon.fillAmount != 1f)
                {
                    icon.fillAmount = 1;
                }

                hp.gameObject.SetActive(false);
            }

            // Shows the damage overlay only during the game tick in which a disaster last damaged
            // the city. A time of 0 never counts.
            if (source.LastDamageByDisasterTime == TimeManager.Instance.gameTime && source.LastDamageByDisasterTime > 0)
            {
                if (!damageImage.gameObject.activeSelf)
                {
                    damageImage.gameObject.SetActive(true);
                }
                if (damageImage.sprite != currentUsedImage)
                {
                    damageImage.sprite = currentUsedImage;

                    damageImageRect.sizeDelta = new Vector2(currentUsedImage.rect.width, currentUsedImage.rect.height);
                }
            }
            else
            {
                if(damageImage.gameObject.activeSelf)
                {
                    damageImage.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Shrinks the icon as the FOV grows. The scale runs from 1 at MinSize to 0.5 at MaxSize,
        /// or to 0.8 while the start button shows. Halfway through the range gives 0.75.
        /// </summary>
        void _RealizeIconSize()
        {
            float sizeratio = 1f - ((CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 2f);

            if (_showStartButton)
            {
                sizeratio = 1f - ((CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 5f);
            }

            Vector3 localScale = new Vector3(sizeratio, sizeratio, 1f);
            if (localScale != transform.localScale)
            {
                transform.localScale = localScale;
            }

            // The open cop popup is scaled by the inverse, so its on-screen size stays at
            // panelScale. With a scale of 0.75, it becomes 0.8 / 0.75 ≈ 1.067.
            if (_IsCopShow)
            {
                copContainer.transform.localScale = new Vector3(panelScale / sizeratio, panelScale / sizeratio, 1f);
            }
        }

        /// <summary>
        /// Reads 0 whenever the icon container's group is fully transparent, whatever alpha was
        /// last stored.
        /// </summary>
        public float IconAlpha
        {
            get { 
                if (IconcontainerCanvasGroup.alpha == 0f)
                {
                    return 0f;
                }
                return _iconAlpha;
            }
            private set { _iconAlpha = value; }
        }
        /// <summary>
        /// Returns whether the icon should be drawn, and places it when it should. The visible cone
        /// half-angle shrinks from 82° at MinSize to 67° at MaxSize. Only IconAlpha is zeroed when
        /// hidden, and the canvas groups keep their last alpha.
        /// </summary>
        bool _RealizeIconPosition()
        {
            float angle = Vector3.Angle(vectorEarthToCamera, vectorEarthToSource);

            float viewAngle = 82f - ((CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize)) * (15);
            if (angle > viewAngle)
            {
                IconAlpha = 0;
                return false;
            }
            else
            {
                // Allows 40 px of margin beyond the left and right edges and 60 px below the
                // screen. There is no limit above the screen.
                Vector2 v = CameraControl.Instance.targetCamera.WorldToScreenPoint(sourceObjPoint);
                float viewIndex = 10;
                if (v.x > (Screen.width + 40)
                    || v.x < -40
                    || v.y < -60)
                {
                    IconAlpha = 0;
                    return false;
                }

                displayIndex = viewAngle - angle;
                // Fades the icon across the last 10° of the cone. With a viewAngle of 82 and an
                // angle of 77, the alpha is 5 / 10 = 0.5.
                if (angle > viewAngle - viewIndex)
                {
                    IconAlpha = (viewAngle - angle) / viewIndex;
                    if (_showStartButton || _isShowDisasterButton)
                    {
                        // Whenever either button is showing, both button containers get the same
                        // alpha.
                        buttonContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
                        buttonContainer2.GetComponent<CanvasGroup>().alpha = IconAlpha;
                    }
                    IconcontainerCanvasGroup.alpha = IconAlpha;
                    if (_IsCopShow)
                    {
                        copContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
                    }
                    if (_IsCityShow)
                    {
                        cityContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
                    }
                    if (source.CO2EffectBehaviour.CO2VFX != null && source.CO2EffectBehaviour.CO2VFX.IsBubbleCloudOn)
                    {
                        source.CO2EffectBehaviour.CO2VFX.UpdateCloudVFXAlpha(IconAlpha);
                    }
                }
				else
				{
					IconAlpha = 1;
					if (_showStartButton || _isShowDisasterButton)
					{
						buttonContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
						buttonContainer2.GetComponent<CanvasGroup>().alpha = IconAlpha;
					}
					IconcontainerCanvasGroup.alpha = IconAlpha;
					if (_IsCopShow)
					{
						copContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
					}
                    if (_IsCityShow)
                    {
                        cityContainer.GetComponent<CanvasGroup>().alpha = IconAlpha;
                    }
                    if (source.CO2EffectBehaviour.CO2VFX != null && source.CO2EffectBehaviour.CO2VFX.IsBubbleCloudOn)
                    {
                        source.CO2EffectBehaviour.CO2VFX.UpdateCloudVFXAlpha(IconAlpha);
                    }
                }

                Vector3 localPos = new Vector3();
                // Converts the screen point onto the parent canvas plane through the UI camera.
                // The UI camera's local offset is then added, so the icon follows that camera's
                // position.
                RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), v, UIManager.Instance.UICamera, out localPos);
                if (transform.position != localPos)
                {
                    transform.position = localPos;
                }

                Vector3 ls = CameraControl.Instance.uiCamera.transform.localPosition;
                transform.position = localPos + ls;
                return true;
            }
        }

        /// <summary>
        /// Drops the tracked reaction, destroys the sprite and the start-button container, and
        /// removes the click subscriptions made in Initialize.
        /// </summary>
        public void OnDestroyIcon()
        {
            wData = null;
            if (SourceSprite.gameObject != null)
            {
                DestroyImmediate(SourceSprite.gameObject);
            }

            if (buttonContainer.gameObject != null)
            {
                DestroyImmediate(buttonContainer.gameObject);
            }
            EventManager.Instance.OnClickEarth -= OnClickEarth;
            EventManager.Instance.OnClickScreen -= OnClickScreen;
        }
    }
}
