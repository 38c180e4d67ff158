/*
 * Displays a tutorial objective checklist of up to four rows, each with a tick image that fades in
 * when its objective is met. OnShowPanel snaps rows, background height and ticks to the current
 * progress and then sets initialize. After that, Update polls SequenceManager, WorldManager,
 * AbilityManager and the game state each frame, and animates changes with iTween moves and fade
 * coroutines. A row's active state and a tick's alpha serve as the markers that a step has already
 * started. layoutPosition and tickColor are shared scratch values reused across these steps.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Data;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
	public class Panel_TutorialObject : UIPanelBase 
	{
		public GameObject layout1;
		public GameObject layout2;
		public GameObject layout3;
		public GameObject layout4;
		public RectTransform RectTransBG;
		public Image tick1;
		public Image tick2;
		public Image tick3;
		public Image tick4;

		public override UIPanelType GetPanelType()
		{
			return UIPanelType.InGame_TutorialObject;
		}

		public override UITimeType GetTimeType()
		{
			return UITimeType.Keep;
		}

		/// <summary>
		/// Background height once rows 2 and 3 are revealed; ChangeBgSize grows up to it.
		/// </summary>
		private float fullBGSize = 126.0f;
		private bool gameEnd;
		private bool initialize;
		/// <summary>
		/// Local Y slots for the rows from top to bottom; layoutY_2 keeps its default of 0. When
		/// row 4 appears, rows move up one slot, so rows 1 to 4 sit at 64, 32, 0 and -32.
		/// </summary>
		private float layoutY_0 =  64.0f;
		private float layoutY_1 =  32.0f;
		private float layoutY_2;
		private float layoutY_3 = -32.0f;
		private float layoutY_4 = -64.0f;
		private Color tickColor;
		private Vector3 layoutPosition;
		private Vector2 bgSize;

		private void Update()
		{
			// Waits until OnShowPanel has seeded layoutPosition and bgSize, because the moves
			// below keep their x and z.
			if(!initialize)
			{
				return;
			}

			// layout2 being inactive marks this step as not done; activating it makes the branch
			// fire once. Rows 2 and 3 slide to 0 and -32 after 1 s and 1.5 s delays while the
			// background grows, and tick1 fades in.
			if (SequenceManager.Instance.IsDisasterButtonShow && !layout2.activeSelf)
			{
				layout2.SetActive(true);
				layout3.SetActive(true);
				StartCoroutine(ChangeBgSize());

				layoutPosition.y = layoutY_2;
				iTween.MoveTo(layout2.gameObject, iTween.Hash(
					"position", layoutPosition, 
					"isLocal", true, 
					"speed", 100.0f, 
					"easetype", iTween.EaseType.linear, 
					"looptype", iTween.LoopType.none,
					"delay", 1.0f));

				layoutPosition.y = layoutY_3;
				iTween.MoveTo(layout3.gameObject, iTween.Hash(
					"position", layoutPosition, 
					"isLocal", true, 
					"speed", 100.0f, 
					"easetype", iTween.EaseType.linear, 
					"looptype", iTween.LoopType.none,
					"delay", 1.5f));

				StartCoroutine(ChangeColor(tick1));
			}

			// Gated on layout4 being inactive, so the four-row shift starts once; rows move one
			// after another with delays from 0.3 s to 0.6 s.
			if (SequenceManager.Instance.IsCcsTutorialHappened && !layout4.activeSelf)
			{
				layout4.SetActive(true);

				layoutPosition.y = layoutY_0;
				iTween.MoveTo(layout1.gameObject, iTween.Hash(
					"position", layoutPosition, 
					"isLocal", true, 
					"speed", 100.0f, 
					"easetype", iTween.EaseType.linear, 
					"looptype", iTween.LoopType.none,
					"delay", 0.3f));

				layoutPosition.y = layoutY_1;
				iTween.MoveTo(layout2.gameObject, iTween.Hash(
					"position", layoutPosition, 
					"isLocal", true, 
					"speed", 100.0f, 
					"easetype", iTween.EaseType.linear, 
					"looptype", iTween.LoopType.none,
					"delay", 0.4f));

				layoutPosition.y = layoutY_2;
				iTween.MoveTo(layout3.gameObject, iTween.Hash(
					"position", layoutPosition, 
					"isLocal", true, 
					"speed", 100.0f, 
					"easetype", iTween.EaseType.linear, 
					"looptype", iTween.LoopType.none,
					"delay", 0.5f));

				layoutPosition.y = layoutY_3;
				iTween.MoveTo(layout4.gameObject, iTween.Hash(
					"position", layoutPosition, 
					"isLocal", true, 
					"speed", 100.0f, 
					"easetype", iTween.EaseType.linear, 
					"looptype", iTween.LoopType.none,
					"delay", 0.6f));
			}

			// An alpha of exactly 0 is read as the tick not yet shown.
			if(WorldManager.Instance.CurrentGamePhase >= GamePhase.Phase3 && tick2.color.a == 0.0f)
			{
				StartCoroutine(ChangeColor(tick2));
			}

			bool hasRumorSkill = false;
			// The learnt ability list is scanned only while tick4 is still fully transparent.
			if(tick4.color.a == 0.0f)
			{
				for (int i = 0; i < AbilityManager.Instance.LearntAbilities.Count; i++)
				{
					if (AbilityManager.Instance.AbilityDictionary[AbilityManager.Instance.LearntAbilities[i]].skillType == SkillType.RUMOR_AWARENESS)
					{
						hasRumorSkill = true;
						break;
					}
				}
			}

			if(hasRumorSkill)
			{
				StartCoroutine(ChangeColor(tick4));
			}

			// gameEnd limits this to the first GAME_END frame. On a win with tick3 still hidden,
			// tick3 fades in; otherwise the checklist parent and its background both move 145
			// units right.
			if(!gameEnd && TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END)
			{
				if(WinLoseManager.Instance.IsWin && tick3.color.a == 0.0f)
				{
					StartCoroutine(ChangeColor(tick3));
				}
				else
				{
					Transform parentLayout = layout1.transform.parent;

					Vector3 parentPos = parentLayout.localPosition;
					Vector3 bgPos = RectTransBG.localPosition;

					parentPos.x += 145.0f;
					bgPos.x += 145.0f;

					parentLayout.localPosition = parentPos;
					RectTransBG.localPosition = bgPos;
				}

				gameEnd = true;
			}
		}

		private IEnumerator ChangeBgSize()
		{
			yield return new WaitForSeconds(0.5f);
			// After 0.5 s the height grows at 100 units per second and is clamped to fullBGSize so
			// the exact-equality test ends; e.g. growing from 60 to 126 takes about 0.66 s.
			while(RectTransBG.sizeDelta.y != fullBGSize)
			{
				bgSize.y = RectTransBG.sizeDelta.y;
				bgSize.y += 100.0f*UnityEngine.Time.deltaTime;
				
				if(bgSize.y > fullBGSize)
				{
					bgSize.y = fullBGSize;
				}

				RectTransBG.sizeDelta = bgSize;
				yield return null;
			}
		}

		private IEnumerator ChangeColor(Image target)
		{
			yield return null;
			// Alpha rises by 1 per second and is clamped at 1 so the loop ends, giving about a
			// one-second fade after one skipped frame.
			while(target.color.a != 1.0f)
			{
				tickColor = target.color;
				tickColor.a += 1.0f*UnityEngine.Time.deltaTime;

				if(tickColor.a > 1.0f)
				{
					tickColor.a = 1.0f;
				}

				target.color = tickColor;
				yield return null;
			}
		}

		public override void OnShowPanel()
		{
			// A copy of tick1's color at full alpha, used below to show ticks immediately without
			// a fade.
			tickColor = tick1.color;
			tickColor.a = 1;

			// Seeded from row 1 so later moves change only y.
			layoutPosition = layout1.transform.localPosition;
			bgSize = RectTransBG.sizeDelta;

			if (SequenceManager.Instance.IsDisasterButtonShow)
			{
				bgSize.y = fullBGSize;
				RectTransBG.sizeDelta = bgSize;

				tick1.color = tickColor;
				layout2.SetActive (true);
				layout3.SetActive (true);

				layoutPosition.y = layoutY_2;
				layout2.transform.localPosition = layoutPosition;

				layoutPosition.y = layoutY_3;
				layout3.transform.localPosition = layoutPosition;
			}

			// Runs after the disaster-button block, so the four-row positions override the
			// three-row ones.
			if (SequenceManager.Instance.IsCcsTutorialHappened == true)
			{
				layout4.SetActive(true);

				layoutPosition.y = layoutY_0;
				layout1.transform.localPosition = layoutPosition;

				layoutPosition.y = layoutY_1;
				layout2.transform.localPosition = layoutPosition;

				layoutPosition.y = layoutY_2;
				layout3.transform.localPosition = layoutPosition;

				layoutPosition.y = layoutY_3;
				layout4.transform.localPosition = layoutPosition;
			}

			bool hasRumorSkill = false;
			for (int i = 0; i < AbilityManager.Instance.LearntAbilities.Count; i++)
			{
				if(AbilityManager.Instance.AbilityDictionary[AbilityManager.Instance.LearntAbilities[i]].skillType == SkillType.RUMOR_AWARENESS)
				{
					hasRumorSkill = true;
					break;
				}
			}

			if(hasRumorSkill)
			{
				tick4.color = tickColor;
			}

			if(WorldManager.Instance.CurrentGamePhase >= GamePhase.Phase3)
			{
				tick2.color = tickColor;
			}

			// Enables the polling in Update.
			initialize = true;

		}

		public override void OnHidePanel()
		{
			if (this.GetTimeType() == UITimeType.StopGame)
			{
				TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
			}
		}
	}

}
