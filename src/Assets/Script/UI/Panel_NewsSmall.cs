/*
 * Shows a small in-game news popup and closes it either when the player clicks or once
 * TimeManager's game time has advanced maxLastTime units past the moment it was shown. SetLayout
 * fills the title, text, picture and board and fires the Play trigger. OnShowPanel records the
 * start time and re-enables clicks. FixedUpdate and OnClick share one close path: block clicks,
 * fire the Close trigger and start WaitToHide, which hides the panel through UIManager after one
 * second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Assets.Script.Manager;

namespace Assets.Script.UI 
{
    public class Panel_NewsSmall : UIPanelBase
    {
        public  Image NewsBackboard;
        public  Sprite backboardEvil;
        public  Sprite backboardGood;

        public  Text TextNewsTitle;
        public  Text TextNewsContent;

        public  Animator smallnewsAnim;

        public Image BackgroundImage;
        public List<Sprite> backImages;

        public CanvasGroup clickArea;

        /// <summary>
        /// Game time from TimeManager when the panel was shown; FixedUpdate measures the display
        /// time from it, and WaitToHide resets it to 0.
        /// </summary>
        [HideInInspector]
        public int showGameTime;
        [HideInInspector]
        public int minLastTime = 0;
        [HideInInspector]
        public int maxLastTime = 0;
        [HideInInspector]
        public bool isShow = false;

        /// <summary>
        /// Set once the close has started for the current showing, so FixedUpdate starts it only
        /// once; OnShowPanel clears it again.
        /// </summary>
        private bool isHideAnimPlayed = false;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_NewsSmall;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        override public void OnShowPanel()
        {
			SoundManager.PlaySFX("hud_ingame_popup_small");
            showGameTime = TimeManager.Instance.gameTime;
            isShow = true;
            isHideAnimPlayed = false;

            clickArea.blocksRaycasts = true;
            // GetTimeType returns Keep, so none of these cases change the game state here.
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
            // Cancels a WaitToHide left over from an earlier showing, which would otherwise hide
            // this newly shown panel when its one-second wait ended.
            StopAllCoroutines();
        }

        override public void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
            isShow = false;
        }

        public void SetLayout(string title,string content,int pictureId,
                              int maxLastTime = 5,int minLastTime = 1,int style = 0)
        {
            TextNewsTitle.text = title;
            TextNewsContent.text = content;

            this.maxLastTime = maxLastTime;
            this.minLastTime = minLastTime;

            // pictureId must be a valid index into backImages; if that slot holds null, the first
            // sprite is used instead.
            if (backImages[pictureId] != null)
            {
                this.BackgroundImage.sprite = backImages[pictureId];
            }
            else
            {
                this.BackgroundImage.sprite = backImages[0];
            }

            // Style 0 picks the evil board and 1 the good board; any other value keeps the board
            // sprite already set.
            if (style == 0)
            {
                this.NewsBackboard.sprite = backboardEvil;
            }
            else if (style == 1)
            {
                this.NewsBackboard.sprite = backboardGood;
            }

            smallnewsAnim.SetTrigger("Play");
        }

        void FixedUpdate()
        {
            // Example: shown at game time 100 with maxLastTime 5, the close starts on the first
            // fixed step where game time is 105 or more.
            if (!isHideAnimPlayed && TimeManager.Instance.gameTime - showGameTime >= maxLastTime)
            {
                isHideAnimPlayed = true;
                clickArea.blocksRaycasts = false;
                smallnewsAnim.SetTrigger("Close");
                StartCoroutine(WaitToHide());
            }
        }

        public void OnClick()
        {
            // Setting the flag keeps FixedUpdate from starting a second close, and turning off
            // raycasts on the click area stops further clicks from reaching this handler.
            isHideAnimPlayed = true;
            clickArea.blocksRaycasts = false;
            smallnewsAnim.SetTrigger("Close");
            StartCoroutine(WaitToHide());
        }

        IEnumerator WaitToHide()
        {
			SoundManager.PlaySFX("hud_ingame_popdown_small");
			// Gives the Close animation one second of scaled time to play before the panel is
			// hidden.
			yield return new WaitForSeconds(1.0f);
			showGameTime = 0;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }
    }
}
