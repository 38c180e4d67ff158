/*
 * Drives a loading screen whose progress bar eases toward a target value. `SetProgress` only
 * stores the target, and `Update` moves the displayed value toward it at a fixed rate, redrawing
 * the percentage, fill amount, cursor position and cursor alpha. `Reset` zeroes both values, and
 * `IsDone` tells callers when the display has caught up. On show, the panel detaches to the scene
 * root and is marked `DontDestroyOnLoad`, so it survives scene loads. `FadeOut` and `FadeIn` drive
 * its `Animator` and return a fixed duration callers can wait on, and hiding destroys the panel
 * through `UIGeneralManager`.
 */
using Assets.Script.Cameras;
using Assets.Script.Localization;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    public class Panel_LoadingPage : UIPanelBase
    {
        public Image cursor_image;
        public RectTransform img_cursor;
        /// <summary>
        /// Cursor x at 0 progress. The cursor travels `m_img_progress_width` units as progress goes
        /// from 0 to 1.
        /// </summary>
        public float m_img_cursor_start_x;
        public float m_img_progress_width;
        
        public Text Tip;
        public Text text_tip;

        public GameObject progress;
        public Text text_progress;
        public Image image_fillAmount;
        public RawImage image_capture;
        
        private int index = 0;
        private float count = 0;

        public Text loadingStr;

        /// <summary>
        /// Progress units per second, so going from 0 to 1 takes 1 / 0.8 = 1.25 seconds.
        /// </summary>
        private float m_fProgressIncSpeed = 0.8f;
        private float m_fNextProgress;
        private float m_fCurrentProgress;
        
        private Vector2 m_cursorVector;
        private Color m_cursorColor;
        
        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Loading_Page;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        void Update()
        {
            // The display always steps upward and is then clamped. If the target is below the
            // current value, the display snaps straight down to it; for example, current 0.5 and
            // target 0.3 gives 0.3 in one frame.
            if (m_fCurrentProgress != m_fNextProgress)
            {
                float fAdd = m_fProgressIncSpeed * Time.deltaTime;
                m_fCurrentProgress += fAdd;
                
                if (m_fCurrentProgress > m_fNextProgress)
                {
                    m_fCurrentProgress = m_fNextProgress;
                }

                text_progress.text = string.Format("{0}%", (int)(m_fCurrentProgress * 100));
                image_fillAmount.fillAmount = m_fCurrentProgress;
                
                // For example, with start -200, width 400 and progress 0.5, the cursor sits at x =
                // 0.
                m_cursorVector.Set(m_img_cursor_start_x + m_fCurrentProgress * m_img_progress_width, img_cursor.anchoredPosition.y);
                img_cursor.anchoredPosition = m_cursorVector;

                // The cursor alpha scales with progress and reaches 1 at 30%; for example, 0.15
                // progress gives alpha 0.5.
                float fAlphaProgress = m_fCurrentProgress / 0.3f;
                m_cursorColor.a = fAlphaProgress;
                cursor_image.color = m_cursorColor;
            }
        }
        
        public void OnUpdateTipText(string tipText)
        {
            text_tip.text = tipText;
        }

        public void ShowProgress(bool bShow)
        {
            progress.SetActive(bShow);
            // Clears the wider letter spacing that `SetTip` applies when a tip is shown in the
            // progress field.
            text_progress.GetComponent<LetterSpacing>().spacing = 0.0f;
        }

        public void Reset()
        {
            m_cursorVector.Set(m_img_cursor_start_x, img_cursor.anchoredPosition.y);
            img_cursor.anchoredPosition = m_cursorVector;

            // The cursor's current colour is copied so that later alpha changes keep its RGB
            // values.
            m_cursorColor = cursor_image.color;
            m_cursorColor.a = 0.0f;
            cursor_image.color = m_cursorColor;
            
            text_progress.text = "0%";
            image_fillAmount.fillAmount = 0.0f;
            
            m_fCurrentProgress = m_fNextProgress = 0.0f;
        }
        
        /// <summary>
        /// Exact equality holds because `Update` clamps the display to the target. It is true
        /// immediately after `Reset`.
        /// </summary>
        public bool IsDone { get { return m_fCurrentProgress == m_fNextProgress; } }
        
        public void SetProgress(float fProgress)
        {
            m_fNextProgress = fProgress;
        }

        public void SetTip(string tip, bool bShowAtProgress = false)
        {
            if (bShowAtProgress)
            {
                // While the displayed progress is still moving, `Update` overwrites this text with
                // the percentage on the next frame.
                text_progress.text = tip;
                text_progress.GetComponent<LetterSpacing>().spacing = 20.0f;
            }
            else
            {
                Tip.text = tip;
            }
        }
        
        public override void OnShowPanel()
        {
            SoundManager.StopSFX();
            
            loadingStr.text = LocalizationManager.Instance.GetText("LOC_Loading");
            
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

            index = 0;
            count = 0;
            
            
            // Moving the panel to the root lets `DontDestroyOnLoad` apply to it, because that call
            // only works on root objects.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);

            // The `Animator` stays off until `FadeOut` enables it. `FadeIn` only sets a trigger,
            // so it relies on the animator having been enabled.
            GetComponent<Animator>().enabled = false;
        }

        public float FadeOut()
        {
            Animator animator = GetComponent<Animator>();
            animator.enabled = true;
            return 1.2f;
        }

        public float FadeIn()
        {
            Animator animator = GetComponent<Animator>();
            animator.SetTrigger("FadeIn");
            return 1.2f;
        }

        public override void OnHidePanel()
        {
            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }
    }
}
