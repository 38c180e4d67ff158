/*
 * Presents the two-page opening news hint when a standard game starts. OnShowPanel fills the first
 * page with the in-game year and month, puts the camera into sightseeing mode, marks the world
 * sequence as started and sets the game state from GetTimeType. Update waits timeShowNews seconds
 * and then triggers the hint animation once. The first OK shows the second page. The second OK
 * picks the region whose link point is closest to the camera as the start region, ends sightseeing
 * and the sequence, and hides the panel.
 */
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    public class Panel_StartNews : UIPanelBase
    {
        #region UI 界面上需要用到的控件
        public Animator hintPanelAnimator;
        public Button CloseButton;
        public Button NextButton;
        public Text TutorialText;
        #endregion
        /// <summary>
        /// Delay in seconds before the hint animation plays; the default 0 makes it play on the
        /// first Update.
        /// </summary>
        public float timeShowNews = 0f;
        private bool _isNewsPopuped = false;
        private int _sequenceIndex;
        private float _timeCount;
        /// <summary>
        /// Counts time only until the hint has popped up; OnShowPanel resets both the count and the
        /// flag.
        /// </summary>
        void Update()
        {
            if (!_isNewsPopuped)
            {
                _timeCount += Time.deltaTime;
                if (_timeCount >= timeShowNews)
                {
                    SoundManager.PlaySFX("hud_ingame_dialog");
                    hintPanelAnimator.SetTrigger("Play");
                    _timeCount = 0;
                    _isNewsPopuped = true;
                }
            }
        }
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Start_News;
        }
        public override UITimeType GetTimeType()
        {
            return UITimeType.StartGame;
        }
        
        public override void OnShowPanel()
        { 
            NextButton.gameObject.SetActive(true);
            CloseButton.gameObject.SetActive(false);
            {
                // The month key is built from the month number, so March gives "LOC_Month_3"; the
                // year is formatted as four digits.
                string monthname = LocalizationManager.Instance.GetText("LOC_Month_" + TimeManager.Instance.GameTime.Month);
                string year = string.Format("{0:yyyy}", TimeManager.Instance.GameTime);
                TutorialText.text = string.Format(LocalizationManager.Instance.GetText(UIManager.Instance.Loc_Start_Hint_1), year, monthname);
            }
            _sequenceIndex = 0;
            _timeCount = 0;
            _isNewsPopuped = false;
            if (CameraControl.Instance != null)
            {
                CameraControl.Instance.IsInGame = true;
            }

            CameraControl.Instance.InSightseeing = true;
            WorldManager.Instance.IsSequenceStart = true;
            // GetTimeType returns StartGame, so only the GAME_START branch runs for this panel.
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

        /// <summary>
        /// Resumes play only for StopGame panels; with StartGame, hiding leaves the game state
        /// alone.
        /// </summary>
        public override void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }



        public void OnClickNewsButtonOk()
        {
            // Index 0 means the first page is showing; this click swaps to page two and exchanges
            // the Next and Close buttons.
            if ( _sequenceIndex == 0 )
            {
                SoundManager.PlaySFX("hud_ingame_dialog");
                NextButton.gameObject.SetActive( false );
                CloseButton.gameObject.SetActive( true );
                TutorialText.text = LocalizationManager.Instance.GetText(UIManager.Instance.Loc_Start_Hint_2);
                _sequenceIndex++;
            }
            else
            {
                Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                Panel_SourceBillboard sourceBillboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                hud.ShowStartRegionHint = true;
                // An id of 0 doubles as "none chosen yet", so the first region is always taken.
                // After that, any closer one replaces it. For example, regions 3 at distance 12
                // and 7 at distance 5 give start region 7.
                int startRegionId = 0;
                float distance = -1;
                foreach (var region in WorldManager.Instance.GetRegionDictionary().Values)
                {
                    float disToCam = (region.linkPointObject.transform.position - CameraControl.Instance.targetCamera.transform.position).magnitude;
                    if (startRegionId == 0 || disToCam<distance)
                    {
                        distance = disToCam;
                        startRegionId = region.regionId;
                    }
                }
                Region startRegion = WorldManager.Instance.GetRegionDictionary()[startRegionId];
                WorldManager.Instance.SetStartRegion(startRegion);
                CameraControl.Instance.InSightseeing = false;
                WorldManager.Instance.IsSequenceStart = false;
                // Scenario 6 also opens the Survivor and Objective panels before this panel hides.
                if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6)
                {
                    UIManager.Instance.ShowPanel(UIPanelType.Survivor);
                    UIManager.Instance.ShowPanel(UIPanelType.Objective);
                }
                UIManager.Instance.ShowPanel(GetPanelType(), false);
            }
            
            
        }
    }
}
