/*
 * Shows three information sub-panels as a carousel for the selected region or the whole world, and
 * pauses game time while open. The content strip is three page widths wide and rests at x = -1280,
 * so the middle slot is visible. The arrow buttons or a released drag set a target of 0 or -2560
 * and Update slides the strip there. ChangeOrder then snaps it back to -1280 and reorders sibling
 * indices so the new current page sits in the middle with its neighbours on either side. A tab
 * click reinitializes all three sub-panels, with panel2 deferred one frame by a coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using Assets.Script.Localization;
using System.Collections.Generic;
using Assets.Script.Data;

namespace Assets.Script.UI
{
    public class Panel_Info : UIPanelBase
    {
        /// <summary>
        /// Width of one page in UI units; the strip width, its resting position and every slide
        /// target are multiples of it.
        /// </summary>
        private const float m_fPageOriginalWidth = 1280;

        private const int pos1 = 0;
        private const int pos2 = -1 * 1280;
        private const int pos3 = -2 * 1280;

        //Sub panels
        public Panel_SubInfo1 panel1;
        public Panel_SubInfo2 panel2;
        public Panel_SubInfo3 panel3;

        //Containers & Prefab
        public GameObject topContainer;

        public bool isFindCity = false;

        //Current region
        public Region currentRegion;

        //Tabs
        public Button[] btn_tabs;
        private int currentPage = 1;
        private int currentTab = 0;

        //General
        public Button btn_close;

        //Region or World
        public bool isWorld = false;

        //Scrolling things
        public GameObject ScrollContent;
        private float posPrev;
        private float posNow;
        private float currentSpeed;
        private bool go = false;
        private float posDest;

        // Scroll Rect
        public RectTransform contentTran;
        private float posBefore;

        // 내가 보고 있는 패널이 뭔지. 0 이 페이지 1;
        public int m_nCurrentPageNum;
        private int m_nPageNum = 3;
        private int m_nPreviousPageNum = 0;

        // 좌측 화살표 눌렀을때
        private bool m_bContentPosAdjust = false;
        /// <summary>
        /// Slide speed in units per second, by default 3 * 1280 = 3840, so a one-page slide takes
        /// about a third of a second.
        /// </summary>
        public int Pos_Adjust_Speed = (int)m_fPageOriginalWidth * 3;
        /// <summary>
        /// anchoredPosition x that the slide in Update moves toward: 0 shows the left slot, -1280
        /// the middle and -2560 the right.
        /// </summary>
        private float m_fConentTargetPosX = -1 * m_fPageOriginalWidth;

        /// <summary>
        /// Last frame's strip position and the strip's speed, measured in Update on every frame
        /// whether it is dragged or sliding; OnEndDrag reads the speed to detect a flick.
        /// </summary>
        private float m_fPrevContentPosX = 0.0f;
        private float m_fCurrentScrollVelocity = 0.0f;
        /// <summary>
        /// A drag released faster than this, by default 0.6 * 1280 = 768 units per second, turns
        /// the page whatever position the strip stopped at.
        /// </summary>
        public float ScrollRectVelocityThreshold = m_fPageOriginalWidth * 0.6f;

        // 페이지 넘버
        public Text txt_page;

        /// <summary>
        /// firstOpen makes ChangeOrder reorder on its first call after showing, and isChange does
        /// so after a page change; ChangeOrder clears both.
        /// </summary>
        private bool firstOpen = true;
        private int prevPageForOrder = 0;

        public GameObject bottomContainer;
        private bool isChange = false;

        //Gray Background : Tutorial
        public GameObject img_gray;
        private bool isTutorial = false;

        /// <summary>
        /// Reset does not clear this, so panel2.Init runs once for the life of this component, not
        /// once per opening.
        /// </summary>
        public bool isFirstEnterPanel2 = true;
        /// <summary>
        /// Set from a tab click until the deferred panel2 setup has run; OnClickTab ignores clicks
        /// meanwhile.
        /// </summary>
        public bool panel2Initializing = false;

        // Use this for initialization
        void Start()
        {
        }

        override public void OnShowPanel()
        {
            // Clears the tab highlights and scroll state first, so the ClickTabVfx call in
            // OnClickTab turns off tab 0 and lights only the selected tab.
            Reset();

            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.TUTORIAL)
            {
                isTutorial = true;
            }
            else
            {
                isTutorial = false;
            }
            img_gray.gameObject.SetActive(isTutorial);

            #region Time Control
            // An ended game keeps its state; otherwise this panel's time type applies, which here
            // is always StopGame and so pauses.
            if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END)
            {
                switch (this.GetTimeType())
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
            #endregion

            //Container Setting
            m_nCurrentPageNum = (int)EInfoSubPanel.Subtle;
            m_bContentPosAdjust = false;
            Vector2 TmpVec = contentTran.sizeDelta;
            // Strip width becomes 1280 * 3 = 3840, room for the three pages side by side.
            TmpVec.Set(m_fPageOriginalWidth * m_nPageNum, TmpVec.y);
            contentTran.sizeDelta = TmpVec;

            Vector2 stmp = (Vector2) contentTran.localPosition;
            // Start on the middle slot; because firstOpen is set, the ChangeOrder call below puts
            // the current page there.
            stmp.Set(-1 * m_fPageOriginalWidth, stmp.y);
            (contentTran).localPosition = stmp;
            firstOpen = true;

            OnClickTab(WorldManager.Instance.GetCurrentSelectRegion());
            ChangeOrder();
        }

        override public void OnHidePanel()
        {
            #region UpdateTime
            // Resumes play only if this panel paused it and the game has not ended meanwhile.
            if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END && GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
            #endregion
        }

        override public UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }

        override public UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_Info;
        }

        public void OnClickTab(int index)
        {
            //In case of World click on tutorial
            if (index != (int)EInfoMainType.City && isTutorial)
            {
                // During the tutorial only the City tab responds.
                return;
            }
            // A second click before the coroutine finishes would start another panel2 setup, so
            // such clicks are dropped.
            if (panel2Initializing)
            {
                return;
            }

            SoundManager.PlaySFX("ui_tab");

            ClickTabVfx(index, currentTab);
            currentTab = index;

            if (index == (int)EInfoMainType.World)
            {
                isWorld = true;
            }
            else
            {
                isWorld = false;
                // Any index other than World is used as a key into the region dictionary.
                currentRegion = WorldManager.Instance.GetRegionDictionary()[index];
            }

            //Initialize each panels
            panel1.Initialize();
            panel2Initializing = true;
            // panel2 is set up one frame later, after panel1 and panel3.
            StartCoroutine(InitialPanel2());
            panel3.Initialize();

            Vector2 stmp = (Vector2) contentTran.localPosition;
            stmp.Set(-1 * m_fPageOriginalWidth, stmp.y);
            (contentTran).localPosition = stmp;
        }

        /// <summary>
        /// Waits one frame, runs the one-time Init on first use, then Initialize, and only then
        /// releases the panel2Initializing lock.
        /// </summary>
        private IEnumerator InitialPanel2()
        {
            yield return null;
            if (isFirstEnterPanel2 == true)
            {
                panel2.Init();
            }
            isFirstEnterPanel2 = false;
            panel2.Initialize();
            panel2Initializing = false;
        }

        /// <summary>
        /// Each tab button needs children named "Text_selected" and "Selected_A"; the old tab is
        /// hidden before the new one is shown, so if both indices are equal the tab stays
        /// highlighted.
        /// </summary>
        private void ClickTabVfx(int newTab, int oldTab)
        {
            //Old tab
            btn_tabs[oldTab].transform.FindChild("Text_selected").gameObject.SetActive(false);
            btn_tabs[oldTab].transform.FindChild("Selected_A").gameObject.SetActive(false);

            //New tab
            btn_tabs[newTab].transform.FindChild("Text_selected").gameObject.SetActive(true);
            btn_tabs[newTab].transform.FindChild("Selected_A").gameObject.SetActive(true);
        }

        public void OnClickClose()
        {
            // panel2's clicked items are saved before the panel hides.
            panel2.SaveClickedItems();
            if (isFindCity == false)
            {
                SoundManager.PlaySFX("ui_close");
            }

            UIManager.Instance.ShowPanel(GetPanelType(), false);
        }

        public void OnClickLeft()
        {
            SoundManager.PlaySFX("ui_tab");
            m_bContentPosAdjust = true;
            // Adding m_nPageNum before the modulo keeps the result non-negative: from page 0, (0 +
            // 3 - 1) % 3 = 2.
            m_nCurrentPageNum = (m_nCurrentPageNum + m_nPageNum - 1) % m_nPageNum;
            // Sliding to 0 brings the left slot into view, which ChangeOrder fills with the
            // previous page.
            m_fConentTargetPosX = 0.0f;
            isChange = true;
        }

        public void OnClickRight()
        {
            SoundManager.PlaySFX("ui_tab");
            m_bContentPosAdjust = true;
            // Wraps forward, so page 2 goes to page 0.
            m_nCurrentPageNum = (m_nCurrentPageNum + 1) % m_nPageNum;
            // -1280 * (3 - 1) = -2560, the right slot, which holds the next page.
            m_fConentTargetPosX = -1 * m_fPageOriginalWidth * (m_nPageNum - 1);
            isChange = true;
        }

        /// <summary>
        /// Resets scroll and tab state and clears every tab highlight; OnShowPanel sets
        /// m_nCurrentPageNum separately.
        /// </summary>
        private void Reset()
        {
            currentPage = 1;
            currentTab = 0;
            posPrev = 0.0f;
            posNow = 0.0f;
            currentSpeed = 0.0f;
            go = false;
            posDest = 0.0f;
            posBefore = 0.0f;

            m_nPageNum = 3;
            m_nPreviousPageNum = 0;
            m_bContentPosAdjust = false;
            m_fConentTargetPosX = -1 * m_fPageOriginalWidth;

            m_fPrevContentPosX = 0.0f;
            m_fCurrentScrollVelocity = 0.0f;

            prevPageForOrder = 0;
            firstOpen = true;
            isChange = false;
            isTutorial = false;

            for (int i = 0; i < btn_tabs.Length; i++)
            {
                btn_tabs[i].transform.FindChild("Text_selected").gameObject.SetActive(false);
                btn_tabs[i].transform.FindChild("Selected_A").gameObject.SetActive(false);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (m_bContentPosAdjust == true)
            {
                float posX = contentTran.anchoredPosition.x;
                float diff = Time.deltaTime * Pos_Adjust_Speed;
                // Moves left if the target is at or left of the current x, otherwise right, by
                // speed * deltaTime, clamping at the target and ending the slide there.
                if (m_fConentTargetPosX <= posX)
                {
                    posX -= diff;
                    if (posX <= m_fConentTargetPosX)
                    {
                        posX = m_fConentTargetPosX;
                        m_bContentPosAdjust = false;
                        contentTran.anchoredPosition = new Vector2(m_fPageOriginalWidth * ((m_nPageNum - 1) / 2)* (-1), 0);
                    }
                }
                else
                {
                    posX += diff;
                    if (posX >= m_fConentTargetPosX)
                    {
                        posX = m_fConentTargetPosX;
                        m_bContentPosAdjust = false;
                        contentTran.anchoredPosition = new Vector2(m_fPageOriginalWidth * ((m_nPageNum - 1) / 2) * (-1), 0);
                    }
                }


                // Applies the step; on the arrival frame this is exactly the target.
                contentTran.anchoredPosition = new Vector2(posX, contentTran.anchoredPosition.y);

                if (m_bContentPosAdjust == false)
                {
                    // On arrival, ChangeOrder puts the strip back at -1280 and, if the page
                    // changed, reorders so the page just reached sits in the middle slot.
                    ChangeOrder();
                }

            }

            float posX2 = contentTran.anchoredPosition.x;
            // Speed in units per second from this frame's movement; a negative value means the
            // strip moved left.
            m_fCurrentScrollVelocity = (posX2 - m_fPrevContentPosX) / Time.deltaTime;
            m_fPrevContentPosX = posX2;
        }

        public void OnStartDrag()
        {
            go = false;
        }

        public void OnEndDrag()
        {
            float posX = contentTran.anchoredPosition.x;
            m_bContentPosAdjust = true;
            // Position measured in page widths: the middle slot is -1, the left slot 0 and the
            // right slot -2.
            float pagePos = posX / m_fPageOriginalWidth;
            float CeiledPagePos = Mathf.Ceil(pagePos);
            // On a flick only the direction counts: a leftward (negative) release goes to the next
            // page, a rightward one to the previous page.
            if (Mathf.Abs(m_fCurrentScrollVelocity) >= ScrollRectVelocityThreshold)
            {
                SoundManager.PlaySFX("ui_tab");
                m_bContentPosAdjust = true;
                if (m_fCurrentScrollVelocity <= 0)
                {
                    m_nCurrentPageNum = (m_nCurrentPageNum + 1) % m_nPageNum;
                    m_fConentTargetPosX = -1 * m_fPageOriginalWidth * (m_nPageNum - 1);
                }
                else
                {
                    m_nCurrentPageNum = (m_nCurrentPageNum + m_nPageNum - 1) % m_nPageNum;
                    m_fConentTargetPosX = 0.0f;
                }
                isChange = true;
            }
            else
            {
                // On a slow release the nearest slot wins. Example: posX -2000 gives pagePos
                // -1.5625, inside (-2, -1.5], so the page advances and the strip slides to -2560;
                // posX -700 gives -0.547, so the page stays and the strip slides back to -1280.
                if (-2 < pagePos && pagePos <= -1.5)
                {
                    m_nCurrentPageNum = (m_nCurrentPageNum + 1) % m_nPageNum;
                    m_fConentTargetPosX = -1 * m_fPageOriginalWidth * (m_nPageNum - 1);
                    isChange = true;
                }
                else if (-0.5 < pagePos && pagePos < 0)
                {
                    m_nCurrentPageNum = (m_nCurrentPageNum + m_nPageNum - 1) % m_nPageNum;
                    m_fConentTargetPosX = 0.0f;
                    isChange = true;
                }
                else if (-1.5 < pagePos && pagePos <= -0.5)
                {
                    // isChange stays false, so ChangeOrder only recentres the strip and does not
                    // reorder.
                    isChange = false;
                    // (3 - 1) / 2 is integer division and gives 1, so the target is -1280.
                    m_fConentTargetPosX = -1 * m_fPageOriginalWidth * ((m_nPageNum - 1) / 2);
                }
                else if (pagePos <= -2.0)
                {
                    // Dragged to or past the right slot: next page.
                    m_nCurrentPageNum = (m_nCurrentPageNum + 1) % m_nPageNum;
                    m_fConentTargetPosX = -1 * m_fPageOriginalWidth * (m_nPageNum - 1);
                    isChange = true;
                }
                else if (pagePos >= 0.0)
                {
                    // At or right of the left slot: previous page.
                    m_nCurrentPageNum = (m_nCurrentPageNum + m_nPageNum - 1) % m_nPageNum;
                    m_fConentTargetPosX = 0.0f;
                    isChange = true;
                }
            }

        }

        private void ChangeOrder()
        {
			// The strip is recentred on every call, but panels are reordered only on first open or
			// after a page change.
			contentTran.anchoredPosition = new Vector2(m_fPageOriginalWidth * ((m_nPageNum - 1) / 2) * (-1), 0);

            if (firstOpen == false && isChange == false) return;

            firstOpen = false;
            isChange = false;

            // Each case puts the current page's panel at sibling index 1, with its circular
            // neighbours around it: page 0 gives panel3, panel1, panel2; page 1 gives panel1,
            // panel2, panel3; page 2 gives panel2, panel3, panel1.
            switch (Mathf.CeilToInt(m_nCurrentPageNum))
            {
                case 0://Subtle
                    panel1.transform.SetSiblingIndex(1);
                    panel2.transform.SetSiblingIndex(2);
                    panel3.transform.SetSiblingIndex(0);

                    break;

                case 1://wide
                    panel1.transform.SetSiblingIndex(0);
                    panel2.transform.SetSiblingIndex(1);
                    panel3.transform.SetSiblingIndex(2);
                    break;

                case 2://advanced
                    panel1.transform.SetSiblingIndex(2);
                    panel2.transform.SetSiblingIndex(0);
                    panel3.transform.SetSiblingIndex(1);
                    
                    break;
            }

            // Children 1 to EInfoSubPanel.Max of bottomContainer are switched off and only child
            // page + 1 is switched back on; child 0 is left unchanged.
            for (int i = 1; i < (int)EInfoSubPanel.Max + 1; i++)
            {
                bottomContainer.transform.GetChild(i).gameObject.SetActive(false);
            }
            bottomContainer.transform.GetChild(m_nCurrentPageNum + 1).gameObject.SetActive(true);

        }

    }
}
