/*
 * Shows a popup panel anchored to a point on the globe. Each SetLayout overload first picks a
 * screen quadrant, then turns on one of five layout groups and its "Layout1" to "Layout4" child,
 * fills that child's texts and images, and creates an empty flag GameObject at the world position.
 * Every frame, Update reprojects the flag to the screen. _DoUpdatePosition then fades, hides or
 * moves textLayoutObj depending on how far the point has turned away from the camera around the
 * earth centre. OnShowPanel clears all layouts through Reset. OnHidePanel unsubscribes the
 * city-stat and click callbacks, destroys the flag and raises OnHideDescriptionPanel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Assets.Script.Skill;
using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Data;


namespace Assets.Script.UI
{
    public class Panel_PopupDescription : UIPanelBase
    {

        #region class define
        /// <summary>
        /// One inspector entry pairing a disaster type with its icon; _InitializeIconDictionary
        /// turns the array of these into a lookup.
        /// </summary>
        [System.Serializable]
        private class SDisasterIcon
        {
            public Assets.Script.Skill.EDisasterType type;
            public Sprite sprite;
        }
        #endregion


        #region variables
        /// <summary>
        /// Filled in the prefab. Two entries with the same type make Dictionary.Add throw when the
        /// lookup is built.
        /// </summary>
        [SerializeField]
        private SDisasterIcon[] disasterIconArray;
        /// <summary>
        /// Built on first use by the city-info SetLayout overload. Looking up a disaster type that
        /// has no entry in the array throws KeyNotFoundException.
        /// </summary>
        private Dictionary<EDisasterType, Sprite> disasterIconDictionary;


        public delegate void HideDescriptionPanel();
        /// <summary>
        /// Raised at the end of OnHidePanel, after the flag object has been destroyed.
        /// </summary>
        public HideDescriptionPanel OnHideDescriptionPanel;

        /// <summary>
        /// RectTransform that is moved to follow the flag's viewport position in
        /// _AdaptLayoutToPosition and _DoUpdatePosition.
        /// </summary>
        public GameObject textLayoutObj;

        /// <summary>
        /// The five layout groups below are chosen by EDescriptionType in _ShowLayoutObj. Each must
        /// hold children named "Layout1" to "Layout4", one per quadrant.
        /// </summary>
        [SerializeField]
        private GameObject _withButton;
        [SerializeField]
        private GameObject _withoutButton;
        [SerializeField]
        private GameObject _withoutButtonBar;
        [SerializeField]
        private GameObject _cityInfoDialogue;
        [SerializeField]
        private GameObject _copInfoDialogue;
        /// <summary>
        /// Indexed by the titleImageId passed to the city-info SetLayout overload.
        /// </summary>
        [SerializeField]
        private List<Sprite> _cityImageList;

        /// <summary>
        /// The numeric value doubles as the suffix of the layout child name, so FIRST selects
        /// "Layout1". NONE asks _AdaptLayoutToPosition to pick the quadrant from the screen
        /// position.
        /// </summary>
        public enum EQuadrantInfo
        {
            NONE = 0,
            FIRST = 1,
            SECOND = 2,
            THIRD = 3,
            FOURTH = 4
        }

        /// <summary>
        /// Size of this panel's rect, cached by _AdaptLayoutToPosition and reused by
        /// _DoUpdatePosition to turn viewport coordinates into an anchored offset; it stays zero
        /// until the first SetLayout.
        /// </summary>
        private float _panelWidth;
        private float _panelHeight;

        private string _title;
        private string _descript;
        private string _subTitle;
        private string _buttonText;

        private Image titleImage;
        private string _subTitle1;
        private string _subTitle2;
        private List<Image> subtitle1_Images;
        private List<Image> subtitle2_Images;

        /// <summary>
        /// Set by _AdaptLayoutToPosition before _ShowLayoutObj reads it. Reset puts it back to
        /// FIRST.
        /// </summary>
        private EQuadrantInfo _quadrant;
        /// <summary>
        /// The Layout child currently shown. Every text lookup and every CanvasGroup fade targets
        /// it.
        /// </summary>
        private GameObject _activeLayoutObj;
        /// <summary>
        /// Empty object placed at the world position by each SetLayout. Per-frame tracking follows
        /// its transform, and OnHidePanel destroys it.
        /// </summary>
        private GameObject _onCreateFlagObj;

        /// <summary>
        /// Last screen point handled. _UpdatePosition skips all work while the projected point
        /// stays equal to it.
        /// </summary>
        private Vector2 _lastLayoutPanelPoint;

        /// <summary>
        /// These transforms are cached by SetLayout and are not cleared by Reset. OnUpdateContent
        /// reuses the habit fill ones, and OnUpdateDataSubTitleText1 reuses subImage2Trans.
        /// </summary>
        private Transform titleTrans;
        private Transform habit1_Trans;
        private Transform habit1_fill_Trans;
        private Transform habit2_Trans;
        private Transform habit2_fill_Trans;
        private Transform habit3_Trans;
        private Transform habit3_fill_Trans;
        private Transform desTrans;
        private Transform subtitleTrans;
        private Transform subtitle1Trans;
        private Transform subtitle2Trans;
        private Transform subImage2Trans;
        private Transform buttonTrans;
        /// <summary>
        /// The "Button/Text" transform found by the habit-bar SetLayout overload, or null when that
        /// child is missing.
        /// </summary>
        public Transform ButtonTrans
        {
            get { return this.buttonTrans; }
        }

        private Transform copTitleTrans;
        private Transform copSubTitleTrans;
        private Transform copDescriptionTrans;

        /// <summary>
        /// senderCopNode is set by the short overload. senderSourceNode is set by the city-info
        /// overload; it gates stat updates and is cleared on unregister.
        /// </summary>
        private SourceNode senderCopNode;
        private SourceNode senderSourceNode;
        #endregion


        #region Mono functions

        private void Start()
        {
        }

        /// <summary>
        /// Runs the position tracking once per frame for as long as the panel object is active.
        /// </summary>
        private void Update()
        {
            _UpdatePosition();
        }

        #endregion


        #region override functions

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.PopUp_Description;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Normal;
        }

        /// <summary>
        /// Reset runs before anything else, so no layout from a previous showing stays visible.
        /// GetTimeType returns Normal here, so the switch takes its default branch unless an
        /// override returns something else.
        /// </summary>
        public override void OnShowPanel()
        {
            Reset();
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
                default:
                    break;
            }


        }

        public override void OnHidePanel()
        {
            // Unsubscribes first, so the old city cannot push stat updates into a panel that is
            // closing.
            UnRegisterUpdateCallbacks();
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
            // Destroying the flag makes _UpdatePosition stop at its null check on later frames.
            Destroy(this._onCreateFlagObj);

            if (OnHideDescriptionPanel != null)
            {
                OnHideDescriptionPanel();
            }

        }

	    /// <summary>
	    /// Stat callback registered on senderSourceNode. Calls from any other node are ignored, and
	    /// after unregistering senderSourceNode is null, so late calls return at once. Colour rule:
	    /// a pollution percent below the yellow threshold gives blue, below the red threshold gives
	    /// orange, otherwise red; with thresholds 30 and 60, a percent of 45 turns the text orange.
	    /// </summary>
	    public void OnUpdateDataSubTitleText1(string subTitleText1, int populationImageCount, SourceNode sender)
	    {
            if (this.senderSourceNode != sender)
            {
                return;
            }

            if (_activeLayoutObj != null)
	         {
                 subtitle1Trans = _activeLayoutObj.transform.FindChild("Panel/Subtitle1/Text");
	             if (subtitle1Trans != null)
	             {
                     if (sender.GetCityPollutionPercent() < WorldManager.Instance.threshold_YellowCityIcon)
                     {
                        subtitle1Trans.GetComponent<Text>().color = new Color(81f/255,164f/255,1f);
                     }
                     else if (sender.GetCityPollutionPercent() < WorldManager.Instance.threshold_RedCityIcon)
                     {
                         subtitle1Trans.GetComponent<Text>().color = new Color(242f/255,176f/255,85f/255);
                     }
                     else
                     {
                         subtitle1Trans.GetComponent<Text>().color = new Color(255f/255, 53f/255, 0f);
                     }
	                 subtitle1Trans.GetComponent<Text>().text = subTitleText1;
	             }
                 
                 // Shows the first populationImageCount children and hides the rest. With 5
                 // children and a count of 3, children 0 to 2 are on and 3 to 4 are off. The
                 // transform is the one cached by the last city-info SetLayout.
                 if (subImage2Trans != null)
                 {
	                 int depositCount = subImage2Trans.childCount;	                 
	                 for (int i = 0; i < depositCount; ++i)
	                 {
	                     if (i < populationImageCount)
	                     {
                             subImage2Trans.GetChild(i).gameObject.SetActive(true);
	                     }
	                     else
	                     {
	                         subImage2Trans.GetChild(i).gameObject.SetActive(false);
	                     }
	                 }
                 }
	         }
            
	    }

	    /// <summary>
	    /// Copies the inspector array into the type-to-sprite dictionary. When the array is null,
	    /// the dictionary stays empty and later slot lookups throw.
	    /// </summary>
	    private void _InitializeIconDictionary()
        {
            disasterIconDictionary = new Dictionary<EDisasterType, Sprite>();
            if (disasterIconArray != null)
            {
                for (int i = 0; i < disasterIconArray.Length; i++)
                {
                    disasterIconDictionary.Add(disasterIconArray[i].type, disasterIconArray[i].sprite);
                }
            }
            else
            {
                Debug.LogError("Please modify the prefab 'Panel_DescriptionPopup.prefab'.\n disasterIconArray is null!");
            }
        }

        /// <summary>
        /// Deactivates all five groups and their direct children, so only the layout turned on
        /// later by _ShowLayoutObj is visible. The flag reference is dropped without destroying the
        /// object.
        /// </summary>
        public void Reset()
        {
            _quadrant = EQuadrantInfo.FIRST;
            _activeLayoutObj = null;
            _onCreateFlagObj = null;
            _lastLayoutPanelPoint = Vector3.zero;

            _ResetChildNode(_withButton);
            _ResetChildNode(_withoutButton);
            _ResetChildNode(_withoutButtonBar);
            _ResetChildNode(_cityInfoDialogue);
            _ResetChildNode(_copInfoDialogue);
        }
        
        #endregion
        

        #region private member functions
        /// <summary>
        /// Must come after the city-info SetLayout, because the stats subscription depends on
        /// senderSourceNode already being set. Each call adds another handler to both EventManager
        /// events, so calls should be paired with UnRegisterUpdateCallbacks.
        /// </summary>
        public void RegisterUpdateCallbacks()
        {
            if (this.senderSourceNode != null)
            {
                this.senderSourceNode.RegisterUpdateCityStatsForPopupPanel(this.OnUpdateDataSubTitleText1);
            }
            EventManager.Instance.OnClickEarth += OnClickEarth;
            EventManager.Instance.OnClickScreen += _OnClickScreen;
        }

        /// <summary>
        /// Clearing senderSourceNode also makes OnUpdateDataSubTitleText1 reject any later call.
        /// </summary>
        public void UnRegisterUpdateCallbacks()
        {
            if (this.senderSourceNode != null)
            {
                this.senderSourceNode.UnRegisterUpdateCityStatsForPopupPanel(this.OnUpdateDataSubTitleText1);
                this.senderSourceNode = null;
            }
            EventManager.Instance.OnClickEarth -= OnClickEarth;
            EventManager.Instance.OnClickScreen -= _OnClickScreen;
        }

        /// <summary>
        /// Only direct children are deactivated; deeper descendants keep their own active state. A
        /// group left unassigned in the inspector is skipped.
        /// </summary>
        private void _ResetChildNode(GameObject gameObj)
        {
            if (gameObj == null)
            {
                return;
            }
            gameObj.SetActive(false);
            int numChildren = gameObj.transform.childCount;
            for (int index = 0; index < numChildren; ++index)
            {
                gameObj.transform.GetChild(index).gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// A click on the earth makes the same UIManager.ShowPanel call with false, false that the
        /// OK button and screen clicks use.
        /// </summary>
        public void OnClickEarth(object obj, EarthClickEventArgs args)
        {
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);
        }

        /// <summary>
        /// Takes the selected region key and turns its link lines on; the list returned is then
        /// switched off again. The key is used to index the region dictionary, which throws if the
        /// key is absent, and that region becomes the start region.
        /// </summary>
        public void OnClickButtonOK()
        {
            var MapToRemove = WorldManager.Instance.GetCurrentSelectRegion();
            var hideLines = WorldManager.Instance.DisplayAndTurnOnLinkLines(MapToRemove);
            WorldManager.Instance.DisplayAndTurnOffLinkLines(hideLines);
			
			var selectedRegion = WorldManager.Instance.GetRegionDictionary()[MapToRemove];
            //set start
            WorldManager.Instance.SetStartRegion(selectedRegion);

            //choose “OK”
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);
        }

        /// <summary>
        /// Returns null after Reset, and reports null once OnHidePanel has destroyed the flag.
        /// </summary>
        public GameObject GetFlagObj()
        {
            return _onCreateFlagObj;
        }
      
        /// <summary>
        /// Habit-bar layout. All child paths are relative to the chosen Layout child, and a missing
        /// child just leaves that field unset. The position is set by _AdaptLayoutToPosition, but
        /// alpha is left to _UpdatePosition, which waits for a start region to be chosen and for
        /// the screen point to change.
        /// </summary>
        public void SetLayout(Vector3 worldPosition, EDescriptionType type, string title, string descript, string textHabit1, string textHabit2, string textHabit3, float fillAmount1, float fillAmount2, float fillAmount3, string subtitle = "", string buttonText = "", EQuadrantInfo hardCodeLayout = EQuadrantInfo.NONE)
        {
            Vector2 point = CameraControl.Instance.targetCamera.WorldToScreenPoint(worldPosition);
            _onCreateFlagObj = new GameObject();
            _onCreateFlagObj.transform.position = worldPosition;
            _lastLayoutPanelPoint = point;
            // Has to run before _ShowLayoutObj, because the quadrant it picks decides which Layout
            // child name is looked up.
            _AdaptLayoutToPosition(worldPosition, point, hardCodeLayout);
            _ShowLayoutObj(type);
            if (_activeLayoutObj != null)
            {
                titleTrans = _activeLayoutObj.transform.FindChild("Title/Text");
                if (titleTrans != null)
                {
                    titleTrans.GetComponent<Text>().text = title;
                }
                subtitleTrans = _activeLayoutObj.transform.FindChild("Subtitle/Text");
                if (subtitleTrans != null)
                {
                    subtitleTrans.GetComponent<Text>().text = subtitle;
                }


                desTrans = _activeLayoutObj.transform.FindChild("Description/Text");
                if (desTrans != null)
                {
                    desTrans.GetComponent<Text>().text = descript;
                }

                habit1_Trans = _activeLayoutObj.transform.FindChild("ContentBar/Habit_Top1/Text");
                if (habit1_Trans != null)
                {
                    habit1_Trans.GetComponent<Text>().text = textHabit1;
                }
                habit1_fill_Trans = _activeLayoutObj.transform.FindChild("ContentBar/Habit_Top1/FillAmount");
                if (habit1_fill_Trans != null)
                {
                    habit1_fill_Trans.GetComponent<Image>().fillAmount = fillAmount1;
                }
                habit2_Trans = _activeLayoutObj.transform.FindChild("ContentBar/Habit_Top2/Text");
                if (habit2_Trans != null)
                {
                    habit2_Trans.GetComponent<Text>().text = textHabit2;
                }
                habit2_fill_Trans = _activeLayoutObj.transform.FindChild("ContentBar/Habit_Top2/FillAmount");
                if (habit2_fill_Trans != null)
                {
                    habit2_fill_Trans.GetComponent<Image>().fillAmount = fillAmount2;
                }
                habit3_Trans = _activeLayoutObj.transform.FindChild("ContentBar/Habit_Top3/Text");
                if (habit3_Trans != null)
                {
                    habit3_Trans.GetComponent<Text>().text = textHabit3;
                }
                habit3_fill_Trans = _activeLayoutObj.transform.FindChild("ContentBar/Habit_Top3/FillAmount");
                if (habit3_fill_Trans != null)
                {
                    habit3_fill_Trans.GetComponent<Image>().fillAmount = fillAmount3;
                }

                buttonTrans = _activeLayoutObj.transform.FindChild("Button/Text");
                if (buttonTrans != null)
                {
                    buttonTrans.GetComponent<Text>().text = buttonText;
                }
            }
        }

        /// <summary>
        /// Positions and shows a layout for the given node without filling any text. The node is
        /// kept only in senderCopNode.
        /// </summary>
        public void SetLayout(SourceNode city, Vector3 worldPosition, EDescriptionType type, EQuadrantInfo hardCodeLayout = EQuadrantInfo.NONE)
        {
            this.senderCopNode = city;
            Vector2 point = CameraControl.Instance.targetCamera.WorldToScreenPoint(worldPosition);
            _onCreateFlagObj = new GameObject();
            _onCreateFlagObj.transform.position = worldPosition;
            _lastLayoutPanelPoint = point;
            _AdaptLayoutToPosition(worldPosition, point, hardCodeLayout);
            _ShowLayoutObj(type);
        }

        /// <summary>
        /// City-info layout. Slot ids of -1 mean an empty slot; any other value is cast to
        /// EDisasterType and looked up in the icon dictionary. The city must not be null, because
        /// its pollution percent is read to colour Subtitle1.
        /// </summary>
        public void SetLayout(SourceNode city, Vector3 worldPosition, EDescriptionType type,
                              int titleImageId, string titleText, string descript,
	                          string subTitleText1, string subTitleText2, int subImageCount,
	                          int slot0_disaster_id = -1, int slot1_disaster_id = -1, int slot2_disaster_id = -1, int slot3_disaster_id = -1, int slot4_disaster_id = -1,
                               EQuadrantInfo hardCodeLayout = EQuadrantInfo.NONE)
        {
            this.senderSourceNode = city;
            if (disasterIconDictionary == null)
            {
                _InitializeIconDictionary();
            }
            Vector2 point = CameraControl.Instance.targetCamera.WorldToScreenPoint(worldPosition);
            _onCreateFlagObj = new GameObject();
            _onCreateFlagObj.transform.position = worldPosition;
            _lastLayoutPanelPoint = point;
            _AdaptLayoutToPosition(worldPosition, point, hardCodeLayout);
            _ShowLayoutObj(type);
            if (_activeLayoutObj != null)
            {
                Transform titleImage = _activeLayoutObj.transform.FindChild("Panel/TitleImage");
                // The title sprite is replaced only when the list has a non-null entry at
                // titleImageId; otherwise the prefab's sprite stays.
                if (titleImage != null && _cityImageList.Count > titleImageId && _cityImageList[titleImageId] != null)
                {
                    titleImage.GetComponent<Image>().sprite = _cityImageList[titleImageId];
                }
                Transform titleTextTransform = _activeLayoutObj.transform.FindChild("Panel/Title/Text");
                if (titleTextTransform != null)
                {
                    titleTextTransform.GetComponent<Text>().text = titleText;
                }

                subtitle1Trans = _activeLayoutObj.transform.FindChild("Panel/Subtitle1/Text");
                if (subtitle1Trans != null)
                {
                    // Same three-colour pollution rule as OnUpdateDataSubTitleText1, so the first
                    // frame matches later live updates.
                    if (this.senderSourceNode.GetCityPollutionPercent() < WorldManager.Instance.threshold_YellowCityIcon)
                    {
                        subtitle1Trans.GetComponent<Text>().color = new Color(81f / 255, 164f / 255, 1f);
                    }
                    else if (this.senderSourceNode.GetCityPollutionPercent() < WorldManager.Instance.threshold_RedCityIcon)
                    {
                        subtitle1Trans.GetComponent<Text>().color = new Color(242f / 255, 176f / 255, 85f / 255);
                    }
                    else
                    {
                        subtitle1Trans.GetComponent<Text>().color = new Color(255f / 255, 53f / 255, 0f);
                    }
                    subtitle1Trans.GetComponent<Text>().text = subTitleText1;
                }

                subtitle2Trans = _activeLayoutObj.transform.FindChild("Panel/Subtitle2/Text");
                if (subtitle2Trans != null)
                {
                    subtitle2Trans.GetComponent<Text>().text = subTitleText2;
                }

                subImage2Trans = _activeLayoutObj.transform.FindChild("Panel/Subtitle2/SubtitleImages");
                if (subImage2Trans != null)
                {
                    int depositCount = subImage2Trans.childCount;
                    for (int i = 0; i < depositCount; ++i)
                    {
                        // With subImageCount 2 and four child images, children 0 and 1 are shown
                        // and children 2 and 3 are hidden.
                        if (i < subImageCount)
                        {
                            subImage2Trans.GetChild(i).gameObject.SetActive(true);
                        }
                        else
                        {
                            subImage2Trans.GetChild(i).gameObject.SetActive(false);
                        }
                    }
                }

                desTrans = _activeLayoutObj.transform.FindChild("Panel/Description/Text");
                if (desTrans != null)
                {
                    desTrans.GetComponent<Text>().text = descript;
                }

                Transform desImages = _activeLayoutObj.transform.FindChild("Panel/Description/DesImages");
                if (desImages != null)
                {
                    int desImageCount = desImages.childCount;
                    // Every disaster icon slot is hidden first. Each slot whose id is not -1 then
                    // turns on the child at the same index, so DesImages needs at least as many
                    // children as the highest used slot plus one, or GetChild throws.
                    for (int i = 0; i < desImageCount; ++i)
                    {
                        desImages.GetChild(i).gameObject.SetActive(false);
                    }
                    if (slot0_disaster_id != -1)
                    {
                        desImages.GetChild(0).gameObject.SetActive(true);
                        // The sprite is assigned before the null check, so a missing sprite only
                        // logs a warning and leaves the icon empty.
                        desImages.GetChild(0).FindChild("icon").GetComponent<Image>().sprite = disasterIconDictionary[(EDisasterType)slot0_disaster_id];
                        if (disasterIconDictionary[(EDisasterType)slot0_disaster_id] == null)
                        {
                            Debug.LogWarningFormat("Please assign sprite to disasterIconArray for {0}", ((EDisasterType)slot0_disaster_id).ToString());
                        }
                    }
                    if (slot1_disaster_id != -1)
                    {
                        desImages.GetChild(1).gameObject.SetActive(true);
                        desImages.GetChild(1).FindChild("icon").GetComponent<Image>().sprite = disasterIconDictionary[(EDisasterType)slot1_disaster_id];
                        if (disasterIconDictionary[(EDisasterType)slot1_disaster_id] == null)
                        {
                            Debug.LogWarningFormat("Please assign sprite to disasterIconArray for {0}", ((EDisasterType)slot1_disaster_id).ToString());
                        }
                    }
                    if (slot2_disaster_id != -1)
                    {
                        desImages.GetChild(2).gameObject.SetActive(true);
                        desImages.GetChild(2).FindChild("icon").GetComponent<Image>().sprite = disasterIconDictionary[(EDisasterType)slot2_disaster_id];
                        if (disasterIconDictionary[(EDisasterType)slot2_disaster_id] == null)
                        {
                            Debug.LogWarningFormat("Please assign sprite to disasterIconArray for {0}", ((EDisasterType)slot2_disaster_id).ToString());
                        }
                    }
                    if (slot3_disaster_id != -1)
                    {
                        desImages.GetChild(3).gameObject.SetActive(true);
                        desImages.GetChild(3).FindChild("icon").GetComponent<Image>().sprite = disasterIconDictionary[(EDisasterType)slot3_disaster_id];
                        if (disasterIconDictionary[(EDisasterType)slot3_disaster_id] == null)
                        {
                            Debug.LogWarningFormat("Please assign sprite to disasterIconArray for {0}", ((EDisasterType)slot3_disaster_id).ToString());
                        }
                    }
                    if (slot4_disaster_id != -1)
                    {
                        desImages.GetChild(4).gameObject.SetActive(true);
                        desImages.GetChild(4).FindChild("icon").GetComponent<Image>().sprite = disasterIconDictionary[(EDisasterType)slot4_disaster_id];
                        if (disasterIconDictionary[(EDisasterType)slot4_disaster_id] == null)
                        {
                            Debug.LogWarningFormat("Please assign sprite to disasterIconArray for {0}", ((EDisasterType)slot4_disaster_id).ToString());
                        }
                    }
                }
                

            }
            // Runs the fade and position step at once, so the panel is correct on its first frame
            // without waiting for _UpdatePosition's start-region and moved-point checks.
            _DoUpdatePosition(point);
        }

        /// <summary>
        /// Disaster layout. The quadrant always comes from the screen position, because no fixed
        /// layout can be passed in.
        /// </summary>
        public void SetLayout(DisasterBase disaster,Vector3 worldPosition, EDescriptionType type, string title, string descript, string subtitle, string buttonText)
        {
            Vector2 point = CameraControl.Instance.targetCamera.WorldToScreenPoint(worldPosition);
            _onCreateFlagObj = new GameObject();
            _onCreateFlagObj.transform.position = worldPosition;
            _lastLayoutPanelPoint = point;
            _AdaptLayoutToPosition(worldPosition, point);
            _ShowLayoutObj(type);
            if (_activeLayoutObj != null)
            {
                Transform titleTextTransform = _activeLayoutObj.transform.FindChild("Title/Text");
                if (titleTextTransform != null)
                {
                    titleTextTransform.GetComponent<Text>().text = title;
                }
                Transform desTransform = _activeLayoutObj.transform.FindChild("Description/Text");
                if (desTransform != null)
                {
                    desTransform.GetComponent<Text>().text = descript;
                }
                Transform subTitleTransform = _activeLayoutObj.transform.FindChild("Subtitle/Text");
                if (subTitleTransform != null)
                {
                    subTitleTransform.GetComponent<Text>().text = subtitle;
                }
                Transform buttonTransform = _activeLayoutObj.transform.FindChild("Button/Text");
                if (buttonTransform != null)
                {
                    buttonTransform.GetComponent<Text>().text = buttonText;
                }
            }
        }

	    /// <summary>
	    /// Refreshes only the three bar fills, using the transforms cached by the last habit-bar
	    /// SetLayout. A missing fill child is skipped.
	    /// </summary>
	    public void OnUpdateContent(float fillAmount1, float fillAmount2, float fillAmount3)
        {
            if (habit1_fill_Trans != null)
            {
                habit1_fill_Trans.GetComponent<Image>().fillAmount = fillAmount1;
            }
            if (habit2_fill_Trans != null)
            {
                habit2_fill_Trans.GetComponent<Image>().fillAmount = fillAmount2;
            }
            if (habit3_fill_Trans != null)
            {
                habit3_fill_Trans.GetComponent<Image>().fillAmount = fillAmount3;
            }
        }

        /// <summary>
        /// Splits the screen at its middle. For a 1920 by 1080 screen, the point (1200, 300) gives
        /// x 0.625 and y 0.278, which is FOURTH (lower right). A value of exactly 0.5 counts as
        /// right or upper. The anchored position is the viewport offset from the centre times the
        /// panel size: viewport (0.75, 0.25) on a 1600 by 900 panel gives (400, -225).
        /// </summary>
        private void _AdaptLayoutToPosition(Vector3 position, Vector2 point, EQuadrantInfo hardCodeLayout = EQuadrantInfo.NONE)
        {
            if (hardCodeLayout != EQuadrantInfo.NONE)
            {
                _quadrant = hardCodeLayout;
            }
            else
            {
                float x = point.x / Screen.width;
                float y = point.y / Screen.height;
                //check the position in different quadrant
                //and select the corresponding layout
                if (x >= 0.5f && y >= 0.5f)
                {
                    _quadrant = EQuadrantInfo.FIRST;
                }
                else if (x < 0.5f && y >= 0.5f)
                {
                    _quadrant = EQuadrantInfo.SECOND;
                }
                else if (x < 0.5f && y < 0.5f)
                {
                    _quadrant = EQuadrantInfo.THIRD;
                }
                else
                {
                    _quadrant = EQuadrantInfo.FOURTH;
                }
            }


            //change object position
            _panelWidth = this.GetComponent<RectTransform>().rect.width;
            _panelHeight = this.GetComponent<RectTransform>().rect.height;
            var viewPoint = CameraControl.Instance.targetCamera.WorldToViewportPoint(position);
            textLayoutObj.GetComponent<RectTransform>().anchoredPosition = new Vector3((viewPoint.x - 0.5f) * _panelWidth, (viewPoint.y - 0.5f) * _panelHeight, 0f);
        }

        /// <summary>
        /// Activates the group for the type and its "Layout" plus quadrant child, and returns that
        /// child's name. An unlisted type leaves the group null, returns an empty string and leaves
        /// _activeLayoutObj as it was, which is null after Reset, so the error is logged.
        /// </summary>
        private string _ShowLayoutObj(EDescriptionType type)
        {
            GameObject activeObj = null;
            string layoutName = string.Empty;

            switch (type)
            {
                case EDescriptionType.WITH_BUTTON:
                    activeObj = _withButton;
                    break;
                case EDescriptionType.WITHOUT_BUTTON:
                    activeObj = _withoutButton;
                    break;
                case EDescriptionType.WITHOUT_BUTTON_BAR:
                    activeObj = _withoutButtonBar;
                    break;
                case EDescriptionType.CITYINFO_DIALOGUE:
                    activeObj = _cityInfoDialogue;
                    break;
                case EDescriptionType.COPINFO_DIALOGUE:
                    activeObj = _copInfoDialogue;
                    break;
                default:
                    break;
            }

            if (activeObj != null)
            {
                activeObj.SetActive(true);
                layoutName = "Layout" + (int)_quadrant;
                _activeLayoutObj = activeObj.transform.FindChild(layoutName).gameObject;
                if (_activeLayoutObj != null)
                {
                    _activeLayoutObj.SetActive(true);
                }
            }
            if (_activeLayoutObj == null)
            {
                Debug.LogErrorFormat("Can't find the active layout object for {0}!", type.ToString()) ;
            }
            
            return layoutName;
        }

        /// <summary>
        /// Returns true only when the panel was repositioned. No tracking happens until the start
        /// region is chosen or while no flag exists.
        /// </summary>
        private bool _UpdatePosition()
        {
            if (!WorldManager.Instance.StartRegionChoosed)
            {
                return false;
            }
            if (_onCreateFlagObj == null)
            {
                return false;
            }

            Vector2 point = CameraControl.Instance.targetCamera.WorldToScreenPoint(_onCreateFlagObj.transform.position);
            // Unity's Vector2 equality is approximate, so tiny differences in the projected point
            // do not trigger a recompute.
            if (_lastLayoutPanelPoint == point)
            {
                return false;
            }

            //change object position
            bool doChange = _DoUpdatePosition(point);
            return doChange;
        }

        /// <summary>
        /// Measures the angle between the camera and the flag as seen from the earth centre. The
        /// cutoff shrinks from 82 degrees at field of view MinSize to 67 at MaxSize; at the midway
        /// point it is 74.5.
        /// </summary>
        private bool _DoUpdatePosition(Vector2 screenPoint)
        {
            _lastLayoutPanelPoint = screenPoint;
            var objPosition = this._onCreateFlagObj.transform.position - CameraControl.Instance.EarthCenterPosition;
            var cameraPosition = CameraControl.Instance.cameraContainer.transform.position - CameraControl.Instance.EarthCenterPosition;
            var angle = Vector3.Angle(cameraPosition, objPosition);
            var threshold = 82f - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * 15;
            var deadZone = 10f;

            // Hidden beyond the cutoff, or outside 40 pixels left or right of the screen, or more
            // than 60 pixels below it; there is no check above the screen. A hidden panel also
            // stops blocking raycasts, and its position is not updated.
            if (angle > threshold || screenPoint.x > Screen.width + 40f || screenPoint.x < -40f || screenPoint.y < -60f)
            {
                //hide interface
                if (this._activeLayoutObj != null)
                {
                    this._activeLayoutObj.GetComponent<CanvasGroup>().alpha = 0f;
                    this._activeLayoutObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
                return false;
            }
            else if(angle > threshold - deadZone)
            {
                //fade out interface
                //(1-(angle-thresold+deadzone)/deadzone)
                //=(threshold - angle)/deadzone
                if (this._activeLayoutObj != null)
                {
                    // Fades linearly over the 10-degree band below the cutoff: with a cutoff of 82
                    // and an angle of 77, alpha is 0.5. The layout object must carry a
                    // CanvasGroup.
                    this._activeLayoutObj.GetComponent<CanvasGroup>().alpha = (threshold - angle) / deadZone;
                    this._activeLayoutObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
            }
            else
            {
                //show interface
                if (this._activeLayoutObj != null)
                {
                    this._activeLayoutObj.GetComponent<CanvasGroup>().alpha = 1f;
                    this._activeLayoutObj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
            }

            var viewPoint = CameraControl.Instance.targetCamera.WorldToViewportPoint(_onCreateFlagObj.transform.position);
            textLayoutObj.GetComponent<RectTransform>().anchoredPosition = new Vector3((viewPoint.x - 0.5f) * _panelWidth, (viewPoint.y - 0.5f) * _panelHeight, 0f);
            return true;
        }

        /// <summary>
        /// Clicks on an object sharing this panel's tag, or on one tagged "TimeBoard", keep the
        /// panel open. Clicks on empty space (a null object) go on to the next checks. While
        /// WorldManager allows world click reactions, the click is also ignored; otherwise the same
        /// ShowPanel false, false call is made.
        /// </summary>
        private void _OnClickScreen(object sender, ScreenClickEventArgs args)
        {
            if (args.onClickGameObj != null)
            {
                if (args.onClickGameObj.tag == this.gameObject.tag || args.onClickGameObj.tag == "TimeBoard")
                {
                    return;
                }
            }
            if (WorldManager.Instance.CanClickWorldReaction) //can click reaction
            {
                return;
            }
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }

        #endregion

    }
}
