/*
 * Shows the details of one disaster in the world and lets the player spend dark force points to
 * enhance it. SetInfo picks a mode and stores the disaster. With a non-null disaster it also calls
 * UpdateInfo, which Update then repeats every frame to refresh the name, remaining time, cost and
 * button state from the static disaster table and the managers. First mode shows the enhance
 * controls and pauses the game, keeping the earlier state in previous so the background and
 * enhance handlers can put it back. Clicking the world or the background, enhancing, or the end of
 * the shown disaster each hide the panel through UIManager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Manager;
using Assets.Script.Localization;
using Assets.Script.Utilities;
using Assets.Script.Skill;


namespace Assets.Script.UI
{
    public class Panel_DisasterInfo : UIPanelBase
    {
        [SerializeField]
        private Image _imgBg;

        [SerializeField]
        private Image _imgInfo;

        [SerializeField]
        private Text _txtName;

        [SerializeField]
        private Text _txtLeftTime;

        [SerializeField]
        private Text _txtFirstTip;

        [SerializeField]
        private Text _txtNormalTip;

        [SerializeField]
        private Text _txtCostTitle;

        [SerializeField]
        private Text _txtCostValue;

        [SerializeField]
        private Text _txtLifeChange;

        [SerializeField]
        private Button _btnEnhance;

        public enum EMode
        {
            First,
            Normal
        }
        /// <summary>
        /// Set by SetInfo. First shows the enhance controls and pauses time; Normal shows only the
        /// normal tip.
        /// </summary>
        private EMode mode { get; set; }

        /// <summary>
        /// Null until SetInfo receives a disaster; UpdateInfo returns at once while it is null.
        /// </summary>
        private DisasterBase _disaster;

        /// <summary>
        /// Holds the game state saved when First mode pauses the game. The background and enhance
        /// handlers restore it. It defaults to GAME_ON.
        /// </summary>
        TimeManager.EGameState previous = TimeManager.EGameState.GAME_ON;

        void Awake()
        {
            // Binds the background, enhance button and world-click handlers when the component
            // awakes.
            Initialize();
        }

        // Update is called once per frame
        void Update()
        {
            // Runs every frame so the remaining time, cost colour and button state keep up with
            // changing lifetime and dark force points while the panel is open.
            UpdateInfo();
        }

        private void UpdateInfo()
        {
            if (_disaster == null)
            {
                return;
            }

            EDisasterType type = _disaster.type;
            // createStage is cast to GamePhase so it can be compared with DisasterStage in the
            // filter and passed to the cost lookup below.
            GamePhase stage = (GamePhase)_disaster.createStage;

            List<DisasterTableStatic> list = StaticDataManager.Instance.Filter<DisasterTableStatic>(
                (DisasterTableStatic table) =>
                {
                    return table.DisasterId == (int)type && table.DisasterStage == (int)stage;
                }
            );

            // Assumes the table holds at least one row for this type and stage; only the first
            // match is used.
            DisasterTableStatic item = list[0];
            _txtName.text = LocalizationManager.Instance.GetText(item.LocName);
            _txtLeftTime.text = string.Format(LocalizationManager.Instance.GetText("LOC_DisasterPage_RemainingTime_Value"), _disaster.lifeTime);
            
            int cost = DisasterManager.Instance.GetDisasterInteractionCost(_disaster.type, (GamePhase)_disaster.createStage);
            _txtCostValue.text = cost.ToString();
            if (mode == EMode.First)
            {
                // Only First mode fills this text, since it is hidden in Normal mode. For example,
                // lifeTime 10 with LifeTimeIncrease 5 fills the template with 10 and 15.
                _txtLifeChange.text = string.Format(LocalizationManager.Instance.GetText("LOC_DisasterPage_Enhance_TimeChange"), _disaster.lifeTime, _disaster.lifeTime + item.LifeTimeIncrease);
            }

            // With 30 points and a cost of 50 the cost shows red and the button is disabled. At
            // exactly 50 it turns green and enabled, because both lines use the same threshold.
            _txtCostValue.color = (DarkForceManager.Instance.DarkForcePoints < cost ? Color.red : Color.green);
            _btnEnhance.interactable = DarkForceManager.Instance.DarkForcePoints >= cost;
        }


        /// <summary>
        /// 设置灾害信息
        /// </summary>
        /// <param name="disaster"></param>
        public void SetInfo(EMode mode, DisasterBase disaster)
        {
            // The mode is stored before the layout switch so UpdateInfo and the close handlers
            // read the same value.
            this.mode = mode;

            //显示面板
            if (mode == EMode.First)
            {
                _txtFirstTip.gameObject.SetActive(true);
                _btnEnhance.gameObject.SetActive(true);
                _txtCostTitle.gameObject.SetActive(true);
                _txtCostValue.gameObject.SetActive(true);
                _txtLifeChange.gameObject.SetActive(true);
                _imgBg.gameObject.SetActive(true);

                _txtNormalTip.gameObject.SetActive(false);
                // The current state is kept before pausing so closing can return to it rather than
                // to a fixed state.
                previous = TimeManager.Instance.GetGameState();
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
            }
            else if (mode == EMode.Normal)
            {
                _txtFirstTip.gameObject.SetActive(false);
                _btnEnhance.gameObject.SetActive(false);
                _txtCostTitle.gameObject.SetActive(false);
                _txtCostValue.gameObject.SetActive(false);
                _txtLifeChange.gameObject.SetActive(false);
                _imgBg.gameObject.SetActive(false);

                _txtNormalTip.gameObject.SetActive(true);
            }
            
            // The disaster is stored after the layout is set. A null disaster still gets the mode
            // layout but hides the info image and skips the event hookup and the refresh.
            _disaster = disaster;

            if (_disaster == null)
            {
                _imgInfo.gameObject.SetActive(false);
                return;
            }

            //连接灾害消失时间
            EventManager.Instance.OnDisasterEnd += OnDisasterDistoryed;

            _imgInfo.gameObject.SetActive(true);
            // Fills the texts at once instead of waiting for the next Update.
            UpdateInfo();
        }

        public void Initialize()
        {
            //绑定事件
            InputListener listener = _imgBg.GetComponent<InputListener>();
            // The background image must carry an InputListener component for its clicks to reach
            // OnClickBg.
            listener.onPointerClick += OnClickBg;
            _btnEnhance.onClick.AddListener(OnClickEnhance);

            EventManager.Instance.OnClickWorld += OnClick3DMap;
        }

        private void OnClickBg(PointerEventData data)
        {
            Debug.Log("OnClickBg");

            // Hides the panel first, then restores the saved game state, but only when this
            // showing paused it in First mode.
            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false);

            if (mode == EMode.First)
            {
                TimeManager.Instance.SetGameState(previous);
            }
        }
        private void OnClickEnhance()
        {
            Debug.Log("OnClickEnhance");

            // Passes the stored disaster to DisasterManager, then closes the same way as a
            // background click.
            DisasterManager.Instance.EnhanceSelectedDisaster(_disaster);

            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false);

            if (mode == EMode.First)
            {
                TimeManager.Instance.SetGameState(previous);
            }
        }
        private void OnClick3DMap(object sender, ClickOnWorldEventArgs args)
        {
            Debug.Log("OnClickMap");

            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false);
        }

        private void OnDisasterDistoryed(object sender, DisasterEndEventArgs args)
        {
            // The null check and the reference comparison together make sure only the end of the
            // disaster shown here closes the panel.
            if (args.disaster != null && _disaster == args.disaster)
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false);
            }
        }

        public override UIPanelType GetPanelType()
	    {
            return UIPanelType.InGame_DisasterInfo;
	    }

	    public override UITimeType GetTimeType()
	    {
            return UITimeType.StopGame;
	    }

        public override void OnShowPanel()
	    {
	    }

	    public override void OnHidePanel() 
	    {
	    }
    }
}
