/*
 * Runs the in-game news and hint popup, which pauses game time while it is shown and resumes it on
 * hide unless another panel still needs time stopped. SetLayout chooses the red or blue news panel
 * by style, looks up that panel's child widgets, fills in text and images, and then
 * RealizeTutorialType either plays a sound or starts a scripted tutorial coroutine. The coroutines
 * drive HUD animations and camera sequences, and wait on WorldManager.IsSequenceStart or on
 * tutorialFlowStep, which OnClickOk advances. Closing either moves on to the next must-have news
 * through NewsManager, shrinks the panel toward a news list icon, or requests this panel's type
 * from UIManager again. SetLayout must run before any close or flow method, because it assigns the
 * NewsPanel and button references they use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Cameras;
using Assets.Script.Localization;

namespace Assets.Script.UI
{
    public class Panel_NewsHint : UIPanelBase
    {
        /// <summary>
        /// Style 0 variant of the news panel; its host faces come from the second block of
        /// expressionImages.
        /// </summary>
        public GameObject RedPanel;
        /// <summary>
        /// Style 1 variant of the news panel; its host faces come from the first block of
        /// expressionImages.
        /// </summary>
        public GameObject BluePanel;
        public Text TextHintContent;
        public Button HintNextButton;
        public Button HintCloseButton;
        /// <summary>
        /// Background overlay. Tutorial flows make it fully transparent, and SetLayout and
        /// PlayHidePage put back the colour saved in originalBgColor.
        /// </summary>
        public Image BG;    // under hint panel
        /// <summary>
        /// Indexed by SetLayout's pictureId, with entry 0 as the fallback for a null slot; the sea
        /// level flows use slots 4 and 6 directly.
        /// </summary>
        public List<Sprite> backImages;
        /// <summary>
        /// Laid out in blocks of three faces per style: entries 0 to 2 for blue and 3 to 5 for red.
        /// </summary>
        public List<Sprite> expressionImages;
        public GameObject HintPanel;
        public GameObject TutorialPanel;
        public GameObject DisasterPanel;
        public GameObject DisasterPanel_0;
        public GameObject DisasterPanel_1;
        public GameObject DisasterPanel_2;
        public GameObject DisasterHintPanel;
        public Text TextTutorialContent;
        public Transform disasterTrans;
        public Transform abilityTrans;

        /// <summary>
        /// Points at RedPanel or BluePanel, whichever SetLayout last chose. The text, image and
        /// button fields below are looked up inside that same panel.
        /// </summary>
        protected GameObject NewsPanel;
        protected Text TextNewsTitle;
        protected Text TextNewsContent;

        protected Image NewsEventImage;
        protected Image HostFace;

        protected Button NewsButtonClose;
        protected Button NewsButtonNext;
        protected Transform flowTransform;

        /// <summary>
        /// Not read anywhere in the code shown here.
        /// </summary>
        protected int affectId = -1;
        /// <summary>
        /// Set at the end of SetLayout; it selects the flow in RealizeTutorialType and the
        /// behaviour of OnClickOk.
        /// </summary>
        protected TutorialType tutorialType;
        /// <summary>
        /// Captured in OnShowPanel, so a colour change made by a tutorial flow can be undone
        /// afterwards.
        /// </summary>
        protected Color originalBgColor;

        //used for ccs tutorial&disaster tutorial
        protected int tutorialFlowStep = 0;
        protected GameObject _abilityButton = null;
        protected GameObject _abilityHints = null;
        /// <summary>
        /// Original parent of the ability button, kept so OnClickAbilityButton can put the button
        /// and its hint back under it.
        /// </summary>
        protected RectTransform _abilityButtonParent = null;

        /// <summary>
        /// Local positions saved before reparenting. Moving to a new parent changes local
        /// coordinates, so they are restored explicitly afterwards.
        /// </summary>
        protected Vector3 _aButtonLocPos;
        protected Vector3 _aHintLocPos;
        /// <summary>
        /// Sorting order given to the thermometer canvas while it is highlighted, so it draws above
        /// the popup's overlay.
        /// </summary>
        protected int highestOrderIndex = 7;
        /// <summary>
        /// Chooses between the dialog and popup sounds when the panel opens and closes.
        /// </summary>
        protected bool isHintNews = false;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_NewsHint;
        }
        public override UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }
        public override void OnShowPanel()
        {
            // Runs on every show. The tutorial cases and PlayHidePage later restore BG to this
            // colour after making it transparent.
            originalBgColor = BG.color;
            tutorialType = TutorialType.NONE;

            // pause game when showing hint panel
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
        }
        public override void OnHidePanel()
        {
            // resume game when hiding hint panel
            if (GetTimeType() == UITimeType.StopGame &&
                !UIManager.Instance.NeedStopTime())
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }

            // Runs on every hide, including the hides that end the tutorial flows.
            ChangeBgm();
        }
        /// <summary>
        /// Puts a fixed entry (id 0, type A, CCS_START location, world area) into the top news
        /// list, stamped with the current game time. CCSTutorialFlow calls it once its HUD
        /// animation is done.
        /// </summary>
        private void AddCCSStartToTopNews()
        {
            int id = 0;
            WorldManager.Instance.AddToTopNewsList(id, null, ENewsType.A, ENamePosition.NONE,
            ELocType.CCS_START, ENewsArea.WORLD, TimeManager.Instance.GameTime);
        }
        // tutorialType: used for ccs_tutorial
        public void SetLayout(string title, string content, int pictureId,
            int hostExpress, bool IsHint = false, TutorialType tutorialType = TutorialType.NONE,
            int style = 0,
            Transform flowTransform = null, bool needPlayAnimation = true)
        {
            // Face index is expressAllStart * styleCount + hostExpress. For red with hostExpress 2
            // that is 1 * 3 + 2 = 5; for blue with hostExpress 1 it is 0 * 3 + 1 = 1. A
            // hostExpress outside 0 to 2 falls into the other style's block or past the end of the
            // list.
            var expressAllStart = 0;
            var styleCount = 3;

            // SetInfo
            if (style == 0)
            {
                NewsPanel = RedPanel;
                BluePanel.SetActive(false);
                if (!RedPanel.activeSelf)
                    RedPanel.SetActive(true);

                // Child paths are resolved again on every call, because the active panel can
                // change between calls.
                TextNewsTitle = RedPanel.transform.FindChild("img_mask/titleImage/TitleText").GetComponent<Text>();
                TextNewsContent = RedPanel.transform.FindChild("img_mask/DescriptionText").GetComponent<Text>();
                NewsEventImage = RedPanel.transform.FindChild("img_mask/outlineImage/NewsImage").GetComponent<Image>();
                HostFace = RedPanel.transform.FindChild("img_mask/img_char/img_face").GetComponent<Image>();
                expressAllStart = 1;
                HostFace.sprite = expressionImages[expressAllStart * styleCount + hostExpress];
                NewsButtonNext = RedPanel.transform.FindChild("ButtonNext").GetComponent<Button>();
                NewsButtonClose = RedPanel.transform.FindChild("ButtonClose").GetComponent<Button>();
            }
            else if (style == 1)
            {
                NewsPanel = BluePanel;
                if (!BluePanel.activeSelf)
                    BluePanel.SetActive(true);
                RedPanel.SetActive(false);
                TextNewsTitle = BluePanel.transform.FindChild("img_mask/titleImage/TitleText").GetComponent<Text>();
                TextNewsContent = BluePanel.transform.FindChild("img_mask/DescriptionText").GetComponent<Text>();
                NewsEventImage = BluePanel.transform.FindChild("img_mask/outlineImage/NewsImage").GetComponent<Image>();
                HostFace = BluePanel.transform.FindChild("img_mask/img_char/img_face").GetComponent<Image>();
                expressAllStart = 0;
                HostFace.sprite = expressionImages[expressAllStart * styleCount + hostExpress];
                NewsButtonNext = BluePanel.transform.FindChild("ButtonNext").GetComponent<Button>();
                NewsButtonClose = BluePanel.transform.FindChild("ButtonClose").GetComponent<Button>();
            }
            // The Next button is offered only for a tutorial call while NewsManager still has
            // must-have news queued. Otherwise only Close is shown. The chosen button is made
            // interactable again here, because the close animations disable both buttons.
            if (tutorialType != TutorialType.NONE && NewsManager.Instance.HasMustHave())
            {
                NewsButtonNext.interactable = true;
                NewsButtonNext.gameObject.SetActive(true);
                NewsButtonClose.gameObject.SetActive(false);
            }
            else
            {
                NewsButtonClose.interactable = true;
                NewsButtonNext.gameObject.SetActive(false);
                NewsButtonClose.gameObject.SetActive(true);
            }
            TextNewsTitle.text = title;
            TextNewsContent.text = content;
            // The hint text always receives the same content, so switching to the hint panel needs
            // no separate text.
            TextHintContent.text = content;

            if (tutorialType != TutorialType.NONE)
            {
                TextTutorialContent.text = content;
            }


            // Passing false shows the hint's Close button and hides its Next button.
            SetHintLayout(false);

            if (DisasterPanel != null)
            {
                DisasterPanel.SetActive(false);
            }
            TutorialPanel.SetActive(false);

            BG.gameObject.SetActive(true);
            BG.color = originalBgColor;

            // Exactly one of the two panels ends up active: the hint panel when IsHint is true,
            // the news panel otherwise. Each SetActive runs only when the state actually differs.
            if (IsHint != HintPanel.activeSelf)
                HintPanel.SetActive(IsHint);
            if (IsHint == NewsPanel.activeSelf)
                NewsPanel.SetActive(!IsHint);

            // pictureId must be a valid index into backImages; only a null entry falls back to
            // image 0.
            if (backImages[pictureId] != null)
            {
                NewsEventImage.sprite = backImages[pictureId];
            }
            else
            {
                NewsEventImage.sprite = backImages[0];
            }

            // The fields are stored before RealizeTutorialType runs, because it reads tutorialType
            // and isHintNews.
            this.tutorialType = tutorialType;
            this.flowTransform = flowTransform;
            isHintNews = IsHint;
            RealizeTutorialType();

            // Callers can pass false to skip the open animation.
            if (needPlayAnimation)
                PlayAnimation();
        }
        
        /// <summary>
        /// The first two cases clear the overlay, hide both panels and set IsSequenceStart before
        /// starting their coroutine. The ice melt cases also set FobitDisasterButtonForTutorial,
        /// which their coroutine clears at the end. Every other tutorial type only plays an opening
        /// sound.
        /// </summary>
        protected virtual void RealizeTutorialType()
        {
            switch (tutorialType)
            {
                case TutorialType.CCS_FIRST_APPEAR:
                    WorldManager.Instance.IsSequenceStart = true;
                    BG.color = new Color(0f, 0f, 0f, 0f);
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(CCSTutorialFlow());
                    break;
                case TutorialType.SHOW_DISASTER_BUTTON:
                    WorldManager.Instance.IsSequenceStart = true;
                    BG.color = new Color(0f, 0f, 0f, 0f);
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(DisasterTutorialFlow());
                    break;
                case TutorialType.ICEMELT_GREENLAND:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.FobitDisasterButtonForTutorial = true;
                    StartCoroutine(SeaLevelRising1());
                    break;
                case TutorialType.ICELMELT_SOUTHPOLE:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.FobitDisasterButtonForTutorial = true;
                    StartCoroutine(SeaLevelRising2());
                    break;
                default:
                    if(isHintNews)
                        SoundManager.PlaySFX("hud_ingame_dialog");
                    else
                        SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
                    break;
            }
        }
        // wait for the temperature anim -> scene.cameraControl -> wait for it's finish -> show the news
        protected virtual IEnumerator SeaLevelRising1()
        {
            // The small news panel's maxLastTime is set to zero before and after the camera
            // sequence whenever that panel is active.
            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
            Panel_NewsSmall small = (UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall);
            if (small != null && small.gameObject.activeSelf)
            {
                small.maxLastTime = 0;
            }
            yield return new WaitForSeconds(0.2f);
            // Waits one frame at a time until the HUD fade finishes, so the thermometer highlight
            // does not overlap it.
            while (hud.IsFadeInOutAnimPlaying())
                yield return null;

            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim4C").gameObject;
            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            // The thermometer canvas keeps its own sort order, which is lifted to
            // highestOrderIndex (7) for the 2.5 second shine and then put back.
            int tempertureSortOrder = tempertureCanvas.sortingOrder;
            tempertureCanvas.sortingOrder = highestOrderIndex;
            shinAnim.SetActive(true);  // play temp hud
            yield return new WaitForSeconds(2.5f);
            tempertureCanvas.sortingOrder = tempertureSortOrder;
            BG.gameObject.SetActive(false);
            shinAnim.SetActive(false);
            yield return null; 
            // The flag is raised before the camera sequence starts, and the loop below waits frame
            // by frame until something clears it.
            WorldManager.Instance.IsSequenceStart = true;
            CameraControl.Instance.StartSeaLevelRisingSequence1();
        
            while (WorldManager.Instance.IsSequenceStart)
            {
                yield return null;
            }

            if (small != null && small.gameObject.activeSelf)
            {
                small.maxLastTime = 0;
            }

            SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
            TextNewsTitle.text = LocalizationManager.Instance.GetText("LOC_News_Title_Disaster_017");
            TextNewsContent.text = LocalizationManager.Instance.GetText("LOC_News_Content_Disaster_017");
            NewsPanel.SetActive(true);
            BG.gameObject.SetActive(true);
            // A fixed background slot for this news item, independent of the pictureId passed to
            // SetLayout.
            NewsEventImage.sprite = backImages[4];

            PlayAnimation();
            // Reset just before the wait, so clicks made earlier in the sequence do not skip the
            // news panel.
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)   // wait for press ok
            {
                yield return null;
            }
            SoundManager.PlaySFX("hud_ingame_popdown");
            NewsPanel.SetActive(false);
            BG.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);
            // Once the news is dismissed, the phase change plays, ChangingPhase is cleared and the
            // disaster button lock set by RealizeTutorialType is released.
            hud.PlayChangePhaseAnimation();
            UIManager.Instance.ShowPanel(GetPanelType());   // show hint
            WorldManager.Instance.ChangingPhase = false;
            WorldManager.Instance.FobitDisasterButtonForTutorial = false;    // release lock
        }
        /// <summary>
        /// Same sequence as SeaLevelRising1, with the ShinningAnim6C highlight, camera sequence 2,
        /// the 018 texts and background slot 6. It plays no close sound when the news is dismissed.
        /// </summary>
        protected virtual IEnumerator SeaLevelRising2()
        {
            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
            Panel_NewsSmall small = (UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall);
            if (small != null && small.gameObject.activeSelf)
            {
                small.maxLastTime = 0;
            }
            yield return new WaitForSeconds(0.2f);
            while (hud.IsFadeInOutAnimPlaying())
                yield return null;

            GameObject shinAnim = hud.themometerTrans.FindChild("ShinningAnim6C").gameObject;
            Canvas tempertureCanvas = hud.themometerTrans.transform.GetComponent<Canvas>();
            int tempertureSortOrder = tempertureCanvas.sortingOrder;
            tempertureCanvas.sortingOrder = highestOrderIndex;
            shinAnim.SetActive(true);  // play temp hud
            yield return new WaitForSeconds(2.5f);
            tempertureCanvas.sortingOrder = tempertureSortOrder;
            BG.gameObject.SetActive(false);
            shinAnim.SetActive(false);
            yield return null;
            WorldManager.Instance.IsSequenceStart = true;
            CameraControl.Instance.StartSeaLevelRisingSequence2();
            while (WorldManager.Instance.IsSequenceStart)
            {
                yield return null;
            }
            if (small != null && small.gameObject.activeSelf)
            {
                small.maxLastTime = 0;
            }

            TextNewsTitle.text = LocalizationManager.Instance.GetText("LOC_News_Title_Disaster_018");
            TextNewsContent.text = LocalizationManager.Instance.GetText("LOC_News_Content_Disaster_018");
            SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
            NewsPanel.SetActive(true);
            BG.gameObject.SetActive(true);
            NewsEventImage.sprite = backImages[6];
            PlayAnimation();
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)   // wait for press ok
            {
                yield return null;
            }
            NewsPanel.SetActive(false);
            BG.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);
            hud.PlayChangePhaseAnimation();
            UIManager.Instance.ShowPanel(GetPanelType());   // show hint
            WorldManager.Instance.ChangingPhase = false;
            WorldManager.Instance.FobitDisasterButtonForTutorial = false;    // release lock
        }
        /// <summary>
        /// Lifts the ability button and its hint out of the HUD into this panel so they draw above
        /// the overlay. It shows the start phase hint beside abilityTrans, then hands off to
        /// OnClickAbilityButton, which puts them back.
        /// </summary>
        protected IEnumerator WaitHudAnimation()
        {
            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
            yield return new WaitForSeconds(0.2f);
            while (hud.IsFadeInOutAnimPlaying())
                yield return null;

            WorldManager.Instance.IsSequenceStart = false;
            SoundManager.PlaySFX("hud_ingame_hint");
            BG.color = originalBgColor;
            TutorialPanel.transform.position = abilityTrans.position;
            TutorialPanel.SetActive(true);
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_UI_Hint_StartPhase");

            // change parent of ability button
            _abilityButton = hud.transform.transform.Find("RightContainer/AbilityButton").gameObject;
            _abilityHints = hud.AbilityHint;
            _abilityButtonParent = _abilityButton.transform.parent.GetComponent<RectTransform>();
            _aButtonLocPos = _abilityButton.transform.localPosition;        // nedd to reset
            _aHintLocPos = _abilityHints.transform.localPosition;           // need to reset
            // Both objects are reparented to this panel's RectTransform after their local
            // positions are saved, because those positions are restored relative to the original
            // parent.
            _abilityHints.transform.SetParent(transform.GetComponent<RectTransform>());
            _abilityButton.transform.SetParent(transform.GetComponent<RectTransform>());
            _abilityHints.SetActive(true);
            _abilityHints.transform.Find("arrow").gameObject.SetActive(true);
            StartCoroutine(OnClickAbilityButton());
        }
        // hud appear -> text -> show hint 
        protected virtual IEnumerator CCSTutorialFlow()
        {
            // Logic is paused while the HUD carbon panel animates for one second. After that,
            // IsSequenceStart is cleared and the once-only tutorial flag is set.
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);
            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
            SoundManager.PlaySFX("hud_ingame_carbon");

            WorldManager.Instance.IsCCPStart = true;
            hud.CCS_panel.transform.GetComponent<Animator>().SetTrigger("Play");
            yield return new WaitForSeconds(1f);
            WorldManager.Instance.IsSequenceStart = false;
            SequenceManager.Instance.IsCcsTutorialHappened = true;
            UIManager.Instance.ShowPanel(GetPanelType());
            AddCCSStartToTopNews();
        }
        /// <summary>
        /// Runs the phase change animation, reveals the disaster button after one second, and marks
        /// that button as shown in SequenceManager before requesting this panel's type again.
        /// </summary>
        protected virtual IEnumerator DisasterTutorialFlow()
        {
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);
            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
            hud.PlayChangePhaseAnimation();
            yield return new WaitForSeconds(1f);
            hud.OnShowDisasterButton();
            WorldManager.Instance.IsSequenceStart = false;
            SequenceManager.Instance.IsDisasterButtonShow = true;
            UIManager.Instance.ShowPanel(GetPanelType());
        }

        /// <summary>
        /// Polls every frame until the ability panel exists. It then restores the button and hint
        /// to their original parent with world positions kept, resets their saved local positions,
        /// and pauses the game.
        /// </summary>
        protected IEnumerator OnClickAbilityButton()
        {
            // move hint/hintbutton to anim of first phase
            while (UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) == null)
                yield return null;

            TutorialPanel.SetActive(false);
            _abilityHints.transform.SetParent(_abilityButtonParent, true);
            _abilityButton.transform.SetParent(_abilityButtonParent, true);
            _abilityHints.transform.Find("arrow").gameObject.SetActive(false);
            _abilityButton.transform.localPosition = _aButtonLocPos;
            _abilityHints.transform.localPosition = _aHintLocPos;
            SetHintLayout(false);
            UIManager.Instance.ShowPanel(GetPanelType());
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);

            yield break;
        }

        /// <summary>
        /// Both panels are checked independently and each active one replays its animation.
        /// Rewinding every state to time 0 makes a replay start from the first frame, even if the
        /// clip was still playing.
        /// </summary>
        protected void PlayAnimation()
        {
            if (NewsPanel.activeSelf)
            {
                Animation animation = NewsPanel.GetComponent<Animation>();
                animation.Play();
                foreach (AnimationState state in animation)
                {
                    state.time = 0;
                }
            }
            if (HintPanel.activeSelf)
            {
                Animation animation = HintPanel.GetComponent<Animation>();
                animation.Play();
                foreach (AnimationState state in animation)
                {
                    state.time = 0;
                }
            }
        }

        /// <summary>
        /// The local style here records which panel was active before the wait (1 for blue, 2 for
        /// red), which is not SetLayout's numbering. A shift-in plays only if the same panel is
        /// still active after NewsManager has updated the queue.
        /// </summary>
        protected IEnumerator PlayNextAnimation()
        {
            var style = 0;
            if (BluePanel.activeSelf)
            {
                style = 1;
                Animation newsAnim = BluePanel.GetComponent<Animation>();
                newsAnim.Play("anim_newspane_blue_shift_out");
            }
            else if (RedPanel.activeSelf)
            {
                style = 2;
                Animation newsAnim = RedPanel.GetComponent<Animation>();
                newsAnim.Play("anim_newspane_red_shift_out");
            }
            // Both buttons stay disabled after this; only the next SetLayout call enables one of
            // them again.
            NewsButtonClose.interactable = false;
            NewsButtonNext.interactable = false;

            yield return new WaitForSeconds(0.2f);
            // NewsManager's result decides what follows. When it returns false, this panel's type
            // is requested from UIManager again and the camera moves to flowTransform if one was
            // given.
            bool show = NewsManager.Instance.OnUpdateMustHave();
            if (BluePanel.activeSelf)
            {
                if (style == 1)
                {
                    Animation newsAnim = BluePanel.GetComponent<Animation>();
                    newsAnim.Play("anim_newspane_blue_shift_in");
                }
            }
            else if (RedPanel.activeSelf)
            {
                if (style == 2)
                {
                    Animation newsAnim = RedPanel.GetComponent<Animation>();
                    newsAnim.Play("anim_newspane_red_shift_in");
                }

            }
            if (!show)
            {
                UIManager.Instance.ShowPanel(GetPanelType());
                if (flowTransform != null)
                {
                    CameraControl.Instance.SetCameraLookAt(flowTransform.position,
                        CameraControl.Instance.MinSize);
                }
            }

            yield return new WaitForSeconds(0.1f);
        }

        // when press ok, do action
        public virtual void OnClickOk()
        {
            // For the two ice melt tutorials a click only advances tutorialFlowStep, which
            // releases the waiting sea level coroutine. Every other type closes through
            // HidePanelNormally.
            switch (tutorialType)
            {
                case TutorialType.ICEMELT_GREENLAND:
                case TutorialType.ICELMELT_SOUTHPOLE:
                    SoundManager.PlaySFX("ui_close");
                    tutorialFlowStep++;
                    break;
                default:
                    HidePanelNormally();
                    break;
            }
        }
        protected void PlayOkSfx()        // called by animation
        {
        }
        // used when news panel n hint panel show
        protected void HidePanelNormally()
        {
            if (!isHintNews)
                SoundManager.PlaySFX("hud_ingame_popdown");
            else
                SoundManager.PlaySFX("hud_ingame_dialogdown");

            if (NewsManager.Instance.HasMustHave())
            {
                StopCoroutine(PlayNextAnimation());
                StartCoroutine(PlayNextAnimation());
            }
            else if (flowTransform != null)
            {
                StartCoroutine(PlayHidePage(true));
            }
            else {
                UIManager.Instance.ShowPanel(GetPanelType());
            }
        }

        // play hide animation & move to the abbriviations icon
        protected IEnumerator PlayHidePage(bool hidePanel = false)
        {
            NewsButtonClose.interactable = false;
            NewsButtonNext.interactable = false;
            // A transparent overlay is used only when hidePanel is true; the same flag later
            // restores the colour and requests this panel's type again.
            if (hidePanel) BG.color = new Color(0f, 0f, 0f, 0f);
            if (BluePanel.activeSelf)
            {
                Animation newsAnim = BluePanel.GetComponent<Animation>();
                newsAnim.Play("anim_newspanel_close_blue");
            }
            else if (RedPanel.activeSelf)
            {
                Animation newsAnim = RedPanel.GetComponent<Animation>();
                newsAnim.Play("anim_newspanel_close");
            }
            yield return new WaitForSeconds(0.1f);

            // move to the abbreviations , bokeh n slow
            Vector3 OriginalPosition = NewsPanel.transform.localPosition;
            Vector3 OriginalScale = NewsPanel.transform.localScale;
            NewsListItem item = NewsList.Instance.GetNewsListItem();
            Vector3 targetPos = item.icons.transform.FindChild("COP").position;
            iTween.MoveTo(NewsPanel.gameObject, iTween.Hash("position", targetPos, "time", 0.4f,
                "easetype", iTween.EaseType.linear));
            // Scale falls by 2.5 per second, so starting from 1 it reaches the 0.001 floor after
            // about 0.4 seconds, matching the 0.4 second move. The clamp lets the loop end at
            // exactly 0.001.
            while (NewsPanel.transform.localScale.x > 0.001f)
            {
                float scale = NewsPanel.transform.localScale.x;
                scale -= 2.5f * Time.deltaTime;
                if (scale < 0.001f) scale = 0.001f;
                NewsPanel.transform.localScale = new Vector3(scale, scale, scale);
                yield return null;
            }
            yield return new WaitForSeconds(0.4f);
            NewsPanel.SetActive(false);
            NewsPanel.transform.localPosition = OriginalPosition;
            NewsPanel.transform.localScale = OriginalScale;

            if (hidePanel)
            {
                BG.color = originalBgColor;
                UIManager.Instance.ShowPanel(GetPanelType());
                // flowTransform is dereferenced without a check; HidePanelNormally, the only
                // caller shown, enters this path only when it is non-null.
                CameraControl.Instance.SetCameraLookAt(flowTransform.position, CameraControl.Instance.MinSize);
            }
        }
        /// <summary>
        /// With hasNextButton true, Close is hidden and Next is shown. Otherwise Next is hidden and
        /// Close follows hasCloseButton.
        /// </summary>
        protected void SetHintLayout(bool hasNextButton, bool hasCloseButton = true)
        {
            if (hasNextButton)
            {
                HintCloseButton.gameObject.SetActive(false);
                HintNextButton.gameObject.SetActive(true);
            }
            else
            {
                HintCloseButton.gameObject.SetActive(hasCloseButton);
                HintNextButton.gameObject.SetActive(false);
            }
        }
        private void ChangeBgm()
        {
            // Returns early only when the phase has not changed and a phase change is still in
            // progress. Otherwise it plays the current sound connection and records the phase as
            // the previous one.
            if (WorldManager.Instance.CurrentGamePhase ==
                WorldManager.Instance.PrevGamePhase && 
                WorldManager.Instance.ChangingPhase)
            {
                return;
            }
            // play bgm
            SoundManager.PlayConnection(UIManager.Instance.GetSoundConnection, 
                    false, 0);
            WorldManager.Instance.PrevGamePhase =
                WorldManager.Instance.CurrentGamePhase;
        }
    }
}
