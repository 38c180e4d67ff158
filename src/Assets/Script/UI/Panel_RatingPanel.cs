/*
 * Runs an in-game rating prompt: the player picks one to five stars, and after a short delay the
 * star view is swapped for one of two follow-up panels chosen by score. Each follow-up button
 * records the choice, saves, closes this panel and ends the session. Awake caches child objects by
 * path, so OnShowPanel and the click handlers rely on Awake having run first. OnShowPanel resets
 * all stars and panels, so each showing starts from the star view. The three exit buttons share
 * one closing sequence: if a result popup panel is found, its tutorial is ended through it;
 * otherwise the result popup is hidden and the game quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.UI
{
    public class Panel_RatingPanel : UIPanelBase
    {
        /// <summary>
        /// Filled red overlays for stars one to five, each found under its own star slot and
        /// toggled to show the chosen score.
        /// </summary>
        private GameObject starIcon_1;
        private GameObject starIcon_2;
        private GameObject starIcon_3;
        private GameObject starIcon_4;
        private GameObject starIcon_5;
        
        /// <summary>
        /// Holds the star row; it is hidden once the delayed coroutine swaps in a confirm panel.
        /// </summary>
        private GameObject ratingPanel;
        
        private GameObject confirmPanel_type1;
        private GameObject confirmPanel_type2;

        /// <summary>
        /// Last star count picked, read by the delayed coroutine to choose the follow-up panel and
        /// to fill the logged event; it stays 0 until a star is clicked.
        /// </summary>
        private int rateResult = 0;

        public string supportURL = "mailto://support@studio.example";
        public string APP_STORE_ADDRESS = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id={0}&pageNumber=0&sortOrdering=2&mt=8";
        /// <summary>
        /// Format string whose {0} placeholder is filled with ApplicationMgr's PACKAGE_NAME in
        /// OnClickRating.
        /// </summary>
        public string PLAY_STORE_ADDRESS = "http://play.google.com/store/apps/details?id={0}";


        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_Rating;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }

        void Awake()
        {
            // The child names are fixed paths in the panel's hierarchy; if one is not found,
            // FindChild returns null and reading gameObject throws here.
            ratingPanel = transform.FindChild("ratingPanel").gameObject;
            confirmPanel_type1 = transform.FindChild("confirmPanel_type1").gameObject;
            confirmPanel_type2 = transform.FindChild("confirmPanel_type2").gameObject;

            starIcon_1 = ratingPanel.transform.FindChild("img_star_1/img_red_star").gameObject;
            starIcon_2 = ratingPanel.transform.FindChild("img_star_2/img_red_star").gameObject;
            starIcon_3 = ratingPanel.transform.FindChild("img_star_3/img_red_star").gameObject;
            starIcon_4 = ratingPanel.transform.FindChild("img_star_4/img_red_star").gameObject;
            starIcon_5 = ratingPanel.transform.FindChild("img_star_5/img_red_star").gameObject;
        }
               
        public override void OnShowPanel()
        {
            // Clears any stars left lit from an earlier showing, since rateResult-driven state is
            // not reset elsewhere.
            starIcon_1.SetActive(false);
            starIcon_2.SetActive(false);
            starIcon_3.SetActive(false);
            starIcon_4.SetActive(false);
            starIcon_5.SetActive(false);

            ratingPanel.SetActive(true);
            confirmPanel_type1.SetActive(false);
            confirmPanel_type2.SetActive(false);
        }
           
        public override void OnHidePanel()
        {
        }

        /// <summary>
        /// Lights stars 1 through index, so index 3 turns on stars one to three and turns off four
        /// and five. Any value outside 1–5 matches no case and leaves the stars as they were, but
        /// it is still stored in rateResult.
        /// </summary>
        public void OnClickStars(int index) 
        {
			SoundManager.PlaySFX ("ui_general_click");

            switch (index) 
            {
                case 1:
                    starIcon_1.SetActive(true);
                    starIcon_2.SetActive(false);
                    starIcon_3.SetActive(false);
                    starIcon_4.SetActive(false);
                    starIcon_5.SetActive(false);
                    break;
                case 2:
                    starIcon_1.SetActive(true);
                    starIcon_2.SetActive(true);
                    starIcon_3.SetActive(false);
                    starIcon_4.SetActive(false);
                    starIcon_5.SetActive(false);
                    break;
                case 3:
                    starIcon_1.SetActive(true);
                    starIcon_2.SetActive(true);
                    starIcon_3.SetActive(true);
                    starIcon_4.SetActive(false);
                    starIcon_5.SetActive(false);
                    break;
                case 4:
                    starIcon_1.SetActive(true);
                    starIcon_2.SetActive(true);
                    starIcon_3.SetActive(true);
                    starIcon_4.SetActive(true);
                    starIcon_5.SetActive(false);
                    break;
                case 5:
                    starIcon_1.SetActive(true);
                    starIcon_2.SetActive(true);
                    starIcon_3.SetActive(true);
                    starIcon_4.SetActive(true);
                    starIcon_5.SetActive(true);
                    break;
            }

            rateResult = index;
            // Restarting the coroutine by name cancels any pending delay, so rapid clicks still
            // update the stars, but the follow-up panel and event log happen once, 0.9 s after the
            // last click.
            StopCoroutine("CoundDownWhenAfterRate");
            StartCoroutine("CoundDownWhenAfterRate");
        }


        IEnumerator CoundDownWhenAfterRate()
        {
            yield return new  WaitForSeconds(0.9f);
            // ratingPanel close
            ratingPanel.SetActive(false);

            // Scores 1–3 (and the 0 default) lead to confirmPanel_type1, while 4 and 5 lead to
            // confirmPanel_type2; for example, a 4-star pick shows type2.
            if (rateResult <= 3) 
            {
                confirmPanel_type1.SetActive(true);
            }
            else 
            {
                confirmPanel_type2.SetActive(true);
            }

            // Log event
            System.Collections.Generic.Dictionary<DataTrack.EDataTrackType, object> dataDic = new System.Collections.Generic.Dictionary<DataTrack.EDataTrackType, object>();
            // The logged value is the star count at the moment the delay ends, not at the first
            // click.
            dataDic.Add(DataTrack.EDataTrackType.ratingStars, rateResult);
            DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.Rating, dataDic);

            yield return null;
        }

        // rated to app store or play store
        public void OnClickRating() 
        {
			SoundManager.PlaySFX ("ui_general_click");

            // Marks the prompt as answered and stamps the time, then saves right away, before
            // control passes to the external store page.
            ScenarioManager.Instance.lastRatingResult = true;
            ScenarioManager.Instance.lastRatingTime = System.DateTime.Now;
            Singleton<SaveLoadManager>.Instance.Save(true);

            // open the rate webpage	
            Application.OpenURL(string.Format(PLAY_STORE_ADDRESS, ApplicationMgr.Instance.PACKAGE_NAME));

            // Log event
            System.Collections.Generic.Dictionary<DataTrack.EDataTrackType, object> dataDic = new System.Collections.Generic.Dictionary<DataTrack.EDataTrackType, object>();
            dataDic.Add(DataTrack.EDataTrackType.ratingAppStoreReview, 0);
            DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.Rating, dataDic);

            // Close rate panel
            UIManager.Instance.ShowPanel(GetPanelType(), false);

            // Quit Game
            Panel_ResultPopup resultPopPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_ResultPopup) as Panel_ResultPopup;
            // Ends the tutorial through the result popup when the manager returns one; otherwise
            // it hides that popup type and quits the game.
            if(resultPopPanel != null)
            {
                resultPopPanel.EndTutorial();
            }
            else
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_ResultPopup, false);
                GameManager.instance.QuitGame();
            }            
        }

        // feedback via email
        public void OnClickNetwork() 
        {
			SoundManager.PlaySFX ("ui_general_click");

            // Follows the same save, log and close sequence as OnClickRating, but opens supportURL
            // and logs an email review instead of a store review.
            ScenarioManager.Instance.lastRatingResult = true;
            ScenarioManager.Instance.lastRatingTime = System.DateTime.Now;
            Singleton<SaveLoadManager>.Instance.Save(true);

            // open the support mail			
            Application.OpenURL(supportURL);

            // Log event
            System.Collections.Generic.Dictionary<DataTrack.EDataTrackType, object> dataDic = new System.Collections.Generic.Dictionary<DataTrack.EDataTrackType, object>();
            dataDic.Add(DataTrack.EDataTrackType.ratingEmailReview, 0);
            DataTrack.DataTrackManager.Instance.SetEventLog(DataTrack.EDataTrackType.Rating, dataDic);

            // Close rate panel
            UIManager.Instance.ShowPanel(GetPanelType(), false);

            // Quit Game
            Panel_ResultPopup resultPopPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_ResultPopup) as Panel_ResultPopup;
            // Same end-of-session branch as the store path.
            if(resultPopPanel != null)
            {
                resultPopPanel.EndTutorial();
            }
            else
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_ResultPopup, false);
                GameManager.instance.QuitGame();
            }
        }

        /// <summary>
        /// Records a dismissal (lastRatingResult false) with the current time. It then runs the
        /// same closing sequence without opening a page or logging a rating event.
        /// </summary>
        public void OnClickLater() 
        {
			SoundManager.PlaySFX ("ui_click_cancel");

            // Save
            ScenarioManager.Instance.lastRatingResult = false;
            ScenarioManager.Instance.lastRatingTime = System.DateTime.Now;
            Singleton<SaveLoadManager>.Instance.Save(true);

            UIManager.Instance.ShowPanel(GetPanelType(), false);

            // Quit Game
            Panel_ResultPopup resultPopPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_ResultPopup) as Panel_ResultPopup;
            if(resultPopPanel != null)
            {
                resultPopPanel.EndTutorial();
            }
            else
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_ResultPopup, false);
                GameManager.instance.QuitGame();
            }
        }   
    }
}
