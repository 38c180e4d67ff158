/*
 * Shows a pageable series of tutorial hint layouts, loading each layout prefab from Resources on
 * first use and caching it by layout number. OnShowPanel reads the unlocked count from
 * WorldManager and opens on the newest hint. OnClickNext steps through the pages with wraparound,
 * and Update keeps the Previous and Next buttons in step with the current page. currentIndex is
 * 1-based and is mapped through WorldManager.tutorialLayoutOrder to the layout number passed to
 * SetLayout. When the game reaches GAME_END, Update closes the panel, first granting any pending
 * unlock.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Manager.General;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
	public class Panel_TutorialHint : UIPanelBase 
	{
        public Animator hintAnim;
        public string layoutPath;
        public GameObject layoutsLayer;
        public Button NextButton;
        public Button PreviousButton;

        /// <summary>
        /// Ranges from 1 to maxLayoutCount; one is subtracted to index tutorialLayoutOrder.
        /// </summary>
        private int currentIndex;
        private int maxLayoutCount;
		/// <summary>
		/// Keyed by layout number, not page index, so revisiting a page reuses its instantiated
		/// object.
		/// </summary>
		private Dictionary<int, GameObject> layoutObjDic = new Dictionary<int, GameObject>();

        /// <summary>
        /// When true, OnClick asks UIManager for the next hint instead of closing, and Update adds
        /// one to the unlocked count at game end.
        /// </summary>
        [HideInInspector]
        public bool UnlockNext;
        [HideInInspector]
        public bool isHideAnimPlayed;

        public override UIPanelType GetPanelType()
		{
			return UIPanelType.InGame_TutorialHint;
		}

		public override UITimeType GetTimeType()
		{
			return UITimeType.Keep;
		}
        
		void Update()
		{
            // UnlockNext is cleared before OnClick, so OnClick takes its close branch here; that
            // branch sets isHideAnimPlayed, which keeps this block from running again.
            if (isHideAnimPlayed == false && TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END)
            {
                if (UnlockNext == true)
                {
                    WorldManager.Instance.maxTutorialLayout += 1;
                    UnlockNext = false;
                }
                OnClick();
                return;
            }

			// Previous is hidden on the first page or when there is only one hint, and Next is
			// hidden on the last page; e.g. with 3 hints on page 3, Previous shows and Next hides.
			if(currentIndex == 1 || maxLayoutCount == 1)
			{
				PreviousButton.gameObject.SetActive(false);
			}
			else if (PreviousButton.gameObject.activeSelf==false) 
			{
				PreviousButton.gameObject.SetActive(true);
			}
            
			if (currentIndex == maxLayoutCount)
			{
                    NextButton.gameObject.SetActive(false);
			}
			else if (NextButton.gameObject.activeSelf == false)
			{
				NextButton.gameObject.SetActive(true);
			}
		}

		public override void OnShowPanel()
		{
            SoundManager.PlaySFX("hud_ingame_popup_small", false, 0f, sfxPos: Vector3.zero);

            // Cancels a WaitToHide left from an earlier close so it cannot fire after the panel is
            // shown again.
            StopAllCoroutines();
            hintAnim.StopPlayback();
            hintAnim.SetTrigger("Play");

			maxLayoutCount = WorldManager.Instance.maxTutorialLayout;

			// Opens on the most recently unlocked hint.
			currentIndex = maxLayoutCount;
            isHideAnimPlayed = false;
			SetLayout(WorldManager.Instance.tutorialLayoutOrder[currentIndex-1]);
		}

		public override void OnHidePanel()
		{
			if (this.GetTimeType() == UITimeType.StopGame)
			{
				TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
			}
		}

		public void SetLayout(int index)
		{
			// Every cached layout is hidden first so only the requested one ends up visible.
			foreach (var pair in layoutObjDic)
			{
				pair.Value.SetActive(false);
			}

			if(layoutObjDic.ContainsKey(index))
			{
				layoutObjDic[index].SetActive(true);			
			}
			else
			{
				// Path is layoutPath + "/Panel_TutorialHint_layout" + number, e.g. layout 4 gives
				// ".../Panel_TutorialHint_layout4"; if it is not found, nothing is cached and all
				// layouts stay hidden, so the load is tried again next time.
				StringBuilder layoutname = new StringBuilder(layoutPath);
				layoutname.Append("/Panel_TutorialHint_layout");
				layoutname.Append(index.ToString());
				GameObject layoutRes = Resources.Load (layoutname.ToString()) as GameObject;

				if(layoutRes == null)
				{
					Debug.LogWarningFormat("Can't find the layout prefab: {0}", layoutname.ToString());
					return;
				}

				GameObject layoutObj = (GameObject)Instantiate(layoutRes);

				if (layoutObj != null)
				{
					// worldPositionStays false keeps the prefab's own local layout under
					// layoutsLayer.
					layoutObj.transform.SetParent(layoutsLayer.transform, false);
					layoutObj.SetActive(true);
					layoutObjDic.Add(index, layoutObj);
				}
			}
		}

		public void OnClickNext(bool backword)
		{
			if(!backword)
			{
				currentIndex++;
			}
			else
			{
				currentIndex--;
			}
			
			// Wraparound: with 3 hints, going forward from 3 gives 4, which becomes 1, and going
			// back from 1 gives 3.
			if(currentIndex < 1)
			{
				currentIndex = maxLayoutCount;
			}
			else if(currentIndex > maxLayoutCount)
			{
				currentIndex = 1;
			}

			SetLayout(WorldManager.Instance.tutorialLayoutOrder[currentIndex-1]);
            SoundManager.PlaySFX("ui_general_click", false, 0f, sfxPos: Vector3.zero);

		}
		
		public void OnClick()
		{
            
            if (UnlockNext == true)
            {
                
                UIManager.Instance.OnFakeShowNextHint();
                UnlockNext = false;
            }
            else
            {
                isHideAnimPlayed = true;
                hintAnim.SetTrigger("Close");
                StartCoroutine(WaitToHide());
            }
        }

        IEnumerator WaitToHide()
        {
            SoundManager.PlaySFX("hud_ingame_popdown_small", false, 0f, sfxPos: Vector3.zero);
            // Waits one second for the Close animation before passing the panel type to
            // UIManager.ShowPanel.
            yield return new WaitForSeconds(1f);
            UIManager.Instance.ShowPanel(GetPanelType());
        }
	}
}
