/*
 * Generic pop-up message box: a flag value set through style chooses which buttons are visible,
 * and setting type can fill the title with localized text. Each button click plays a sound,
 * reports the button to onButtonClick and, while autoClose is on, calls Close, which asks
 * UIGeneralManager to hide the panel. OnHidePanel notifies onClose and then asks UIGeneralManager
 * to destroy the panel. Initialize, run from Awake, wires the five button listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script;

namespace Assets.Script.UI
{
    public class Panel_PopUpMessageBox : UIPanelBase
    {
        public DelegateOnClose onClose;
        public DelegateOnButtonClick onButtonClick;

        [SerializeField]
        private Image _imgModal;
        [SerializeField]
        private Text _txtTitle;
        [SerializeField]
        private Text _txtMessage;
        [SerializeField]
        private Button _btnOk;
        [SerializeField]
        private Button _btnCancel;
        [SerializeField]
        private Button _btnClose;
        [SerializeField]
        private Button _btnNow;
        [SerializeField]
        private Button _btnNotNow;
        /// <summary>
        /// Holds bit flags from EMBButton; the style setter decodes them into button visibility and
        /// placement.
        /// </summary>
        private EMBButton _style = EMBButton.DEFAULT;
        private EMBType _type = EMBType.MESSAGE;
        /// <summary>
        /// Read only after onButtonClick has run, so a click handler can clear it to keep the box
        /// open.
        /// </summary>
        private bool _autoClose = true;

        public delegate void DelegateOnClose(Panel_PopUpMessageBox mb);
        public delegate void DelegateOnButtonClick(Panel_PopUpMessageBox mb, EMBButton buttonId);

        public EMBButton style
        {
            get
            {
                return this._style;
            }
            set
            {
                this._style = value;

                // Each button is shown when its flag is set in the combined value; for example, a
                // style of OK | CANCEL turns on the OK and Cancel buttons.
                bool isShowOk = ((this._style & EMBButton.OK) == EMBButton.OK);
                bool isShowCancel = ((this._style & EMBButton.CANCEL) == EMBButton.CANCEL);
                bool isShowClose = ((this._style & EMBButton.CLOSE) == EMBButton.CLOSE);
                bool isShowNotNow = ((this._style & EMBButton.NOTNOW) == EMBButton.NOTNOW);
                bool isShowNow = ((this._style & EMBButton.NOW) == EMBButton.NOW);

                this._btnNow.gameObject.SetActive(isShowNow);
                this._btnNotNow.gameObject.SetActive(isShowNotNow);

                this._btnOk.gameObject.SetActive(isShowOk);
                this._btnCancel.gameObject.SetActive(isShowCancel);
                this._btnClose.gameObject.SetActive(isShowClose);

                RectTransform rt = null;

                // OK and Cancel share the row at y 50. Together, OK goes to x 120 and Cancel to x
                // -120; alone, either one is centered at x 0. If neither is shown, their positions
                // stay as they were, and Close, Now and NotNow are never moved here.
                if (isShowOk && isShowCancel)
                {
                    rt = this._btnOk.GetComponent<RectTransform>();
                    rt.anchoredPosition = new Vector2(120, 50);

                    rt = this._btnCancel.GetComponent<RectTransform>();
                    rt.anchoredPosition = new Vector2(-120, 50);
                }
                else if (isShowOk && !isShowCancel)
                {
                    rt = this._btnOk.GetComponent<RectTransform>();
                    rt.anchoredPosition = new Vector2(0, 50);
                }
                else if (!isShowOk && isShowCancel)
                {
                    rt = this._btnCancel.GetComponent<RectTransform>();
                    rt.anchoredPosition = new Vector2(0, 50);
                }
            }
        }
        public EMBType type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
                // WARNING and ERROR overwrite the title with localized text, so a custom title has
                // to be set after type; NONE and MESSAGE leave the title untouched.
                switch (value)
                {
                    case EMBType.NONE:
                    case EMBType.MESSAGE:
                        break;
                    case EMBType.WARNING:
                        this.title = LocalizationManager.Instance.GetText("LOC_Message_Box_General_Warning");
                        break;
                    case EMBType.ERROR:
                        this.title = LocalizationManager.Instance.GetText("LOC_Message_Box_General_Error");
                        break;
                    default:
                        break;
                }
            }
        }

        public bool autoClose
        {
            get
            {
                return this._autoClose;
            }
            set
            {
                this._autoClose = value;
            }
        }


        public string title
        {
            get { return this._txtTitle.text; }
            set { this._txtTitle.text = value; }
        }

        public string message
        {
            get { return this._txtMessage.text; }
            set { this._txtMessage.text = value; }
        }
        /// <summary>
        /// Switching the backdrop image's enabled flag hides or shows it without deactivating its
        /// GameObject.
        /// </summary>
        public bool modal
        {
            get
            {
                return this._imgModal.enabled;
            }
            set
            {
                this._imgModal.enabled = value;
            }
        }
        public float modalAlpha
        {
            get
            {
                return this._imgModal.color.a;
            }
            set
            {
                // Color is a struct, so the alpha is changed on a copy and the whole color is
                // assigned back; writing color.a on the property directly does not compile.
                var c = this._imgModal.color;
                c.a = value;
                this._imgModal.color = c;
            }
        }
        public Button btnOk { get { return this._btnOk; } }
        public Button btnCancel { get { return this._btnCancel; } }
        public Button btnClose { get { return this._btnClose; } }

        /// <summary>
        /// Listeners are attached here; calling Initialize again adds each handler a second time,
        /// and one click would then run it twice.
        /// </summary>
        void Awake()
        {
            this.Initialize();
        }

        void UpdateLayout()
        {

        }

        public void Initialize()
        {
            this._btnOk.onClick.AddListener(this.OnClickOk);
            this._btnCancel.onClick.AddListener(this.OnClickCancel);
            this._btnClose.onClick.AddListener(this.OnClickClose);
            this._btnNow.onClick.AddListener(this.OnClickNow);
            this._btnNotNow.onClick.AddListener(this.OnClickNotNow);
        }

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.PopUp_MessageBox;
        }
        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        override public void OnShowPanel()
        {
            // GetTimeType returns Keep, so this switch leaves the game state as it is.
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

        override public void OnHidePanel()
        {
            // onClose runs first, while the panel's fields can still be read, before the game
            // state is restored and the panel is destroyed.
            if (onClose != null)
            {
                onClose(this);
            }
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
            // Each hide ends with a request to UIGeneralManager to destroy this panel type.
            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }

        /// <summary>
        /// All five click handlers follow one pattern: play a click or cancel sound, report the
        /// button id to onButtonClick, then call Close if autoClose is still true.
        /// </summary>
        void OnClickClose()
        {
			SoundManager.PlaySFX("ui_click_cancel");
			if (onButtonClick != null)
            {
                onButtonClick(this, EMBButton.CLOSE);
            }
            if (this.autoClose == true)
            {
                this.Close();
            }
        }

        void OnClickOk()
        {
			SoundManager.PlaySFX("ui_general_click");
			if (onButtonClick != null)
            {
                onButtonClick(this, EMBButton.OK);
            }
            if (this.autoClose == true)
            {
                this.Close();
            }
        }

        void OnClickCancel()
        {
			SoundManager.PlaySFX("ui_click_cancel");
			if (onButtonClick != null)
            {
                onButtonClick(this, EMBButton.CANCEL);
            }
            if (this.autoClose == true)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Asks UIGeneralManager to hide this panel type; callers can use it directly when
        /// autoClose is off.
        /// </summary>
        public void Close()
        {
            UIGeneralManager.Instance.ShowPanel(GetPanelType(),false);
        }

        void OnClickNow()
        {
			SoundManager.PlaySFX("ui_general_click");
			if (onButtonClick != null)
            {
                onButtonClick(this, EMBButton.NOW);
            }
            if (this.autoClose == true)
            {
                this.Close();
            }
        }

        void OnClickNotNow()
        {
			SoundManager.PlaySFX("ui_click_cancel");
			if (onButtonClick != null)
            {
                onButtonClick(this, EMBButton.NOTNOW);
            }
            if (this.autoClose == true)
            {
                this.Close();
            }
        }

    }
}
