/*
 * Builds a horizontally paged user manual for the current scenario and snaps the scroll content to
 * whole pages after a drag. OnShowPanel clones a page template and a page-mark template once per
 * entry from UserManualConfig, widens the content to page width times page count, and fills each
 * page's item slots with icons and localized text. OnStopDrag picks a target page from position
 * and measured scroll velocity; Update then slides the content there, moves the page marker and
 * logs the page to DataTrackManager. The panel is destroyed when hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Localization;
using Assets.Script.Manager.General;
using DataTrack;

namespace Assets.Script.UI
{
	public class Panel_UserManual : UIPanelBase
	{
		#region exposed define variables
		/// <summary>
		/// Each page's Item_Tran, Item_Icon and Item_Descrition arrays, and each UserManualItem's
		/// Path_Icon, LOC_Description and Icon_Scale, are read at indices 0 to 2.
		/// </summary>
		private const int			c_item_count_in_page		= 3;
		public RectTransform		ContentTran;
		public Panel_UserManual_Page PageSample;
		public GridLayoutGroup		PageMarkGrid;
		public RectTransform		PageMarkBackSample;
		public RectTransform		PageMark;
		#endregion
		#region private define variables
		/// <summary>
		/// Width of one page, taken before the content is resized; page n snaps to x = -n times
		/// this width.
		/// </summary>
		private float				m_fPageOriginalWidth;
		private int					m_nPageNum;
		private int					m_nCurrentPageNum;
		private bool				m_bContentPosAdjust;
		private float				m_fConentTargetPosX;
		private float				m_fPrevContentPosX;
		private float				m_fCurrentScrollVelocity;
		#endregion
		#region exposed settings
		/// <summary>
		/// Snap speed in units per second.
		/// </summary>
		public int					Pos_Adjust_Speed			= 3840;
		/// <summary>
		/// The velocity threshold for velocity-sensitive page adjustment after free-draging
		/// </summary>
		public float				ScrollRectVelocityThreshold	= 768.0f;
		#endregion

		public override UIPanelType GetPanelType()
		{
			return UIPanelType.User_Manual;
		}

		public override UITimeType GetTimeType()
		{
			return UITimeType.StopGame;
		}

		public void Update()
		{
			//Adjust scroll position after movement has ended
			if(m_bContentPosAdjust)
			{
				float _x			= ContentTran.anchoredPosition.x;
				float move			= Time.deltaTime * Pos_Adjust_Speed;

				//if content pos is not less than target pos...
				if(m_fConentTargetPosX <= _x)
				{
					_x				-= move;
					if(_x <= m_fConentTargetPosX)
					{
						_x				= m_fConentTargetPosX;
						m_bContentPosAdjust = false;
						AdjustPageMarkPosition();
						SendPageNumToDataTrack(m_nCurrentPageNum);
					}
				}	
				else
				{
					_x				+= move;
					if(_x >= m_fConentTargetPosX)
					{
						_x				= m_fConentTargetPosX;
						m_bContentPosAdjust = false;
						AdjustPageMarkPosition();
						SendPageNumToDataTrack(m_nCurrentPageNum);
					}
				}

				ContentTran.anchoredPosition	= new Vector2(_x, ContentTran.anchoredPosition.y);
			}
			
			//calculate scroll velocity
			float cp = ContentTran.anchoredPosition.x;
			m_fCurrentScrollVelocity = (cp - m_fPrevContentPosX) / Time.deltaTime;
			m_fPrevContentPosX = cp;
		}

		private void AdjustPageMarkPosition()
		{
			// Marker x is the grid centre minus half the total width plus half a cell, plus one
			// cell and spacing per page; with 3 pages, cell 20 and spacing 10, total is 80 and
			// pages 0 to 2 sit at centre -30, 0 and +30.
			float total_size	= PageMarkGrid.cellSize.x * m_nPageNum + PageMarkGrid.spacing.x * (m_nPageNum - 1);
			RectTransform markArea = PageMarkGrid.transform as RectTransform;
			float begin_pos		= markArea.anchoredPosition.x - total_size / 2 + PageMarkGrid.cellSize.x / 2;

			Vector2 anchedPosition = PageMark.anchoredPosition;
			float _x			= begin_pos + (PageMarkGrid.cellSize.x + PageMarkGrid.spacing.x) * m_nCurrentPageNum;

			anchedPosition.Set(_x, markArea.anchoredPosition.y);
			PageMark.anchoredPosition = anchedPosition;
		}

		private void SendPageNumToDataTrack(int pageNum)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();

			parameters.Add("PageNumber", pageNum);
			DataTrackManager.Instance.SetEventLog(EDataTrackType.Help, parameters);
		}

		public override void OnShowPanel()
		{
			// The opening page 0 is logged at once.
			SendPageNumToDataTrack(0);

			PageSample.gameObject.SetActive(false);
			PageMarkBackSample.gameObject.SetActive(false);
			// Read before the content is widened below.
			m_fPageOriginalWidth			= ContentTran.sizeDelta.x;
			m_bContentPosAdjust				= false;

			int mission							= (int)ScenarioManager.Instance.CurrentScenarioType;
			var list							= Plugin.Utilities.Singleton<UserManualConfig>.Instance.GetList(mission);
			// With no entries for the scenario, the panel shows no pages and m_nPageNum keeps its
			// previous value.
			if(null == list)
				return;
			List<Panel_UserManual_Page> page_list = new List<Panel_UserManual_Page>();
			m_nPageNum							= list.Count;
			
			for(int i = 0; i < m_nPageNum; ++i)
			{
				// Templates were hidden above; each clone is activated, and every page also gets
				// one marker backing.
				GameObject go					= Instantiate(PageSample.gameObject);
				go.transform.SetParent(PageSample.transform.parent);
				go.transform.localScale			= Vector3.one; 
				go.transform.localPosition		= Vector3.zero;
				go.SetActive(true);
				page_list.Add(go.GetComponent<Panel_UserManual_Page>());

				go								= Instantiate(PageMarkBackSample.gameObject);
				go.transform.SetParent(PageMarkBackSample.transform.parent);
				go.transform.localScale			= Vector3.one;
				go.transform.localPosition		= Vector2.zero;
				go.SetActive(true);
			}

			Vector2 anchsize				= ContentTran.sizeDelta;
			anchsize.Set(m_fPageOriginalWidth * m_nPageNum, anchsize.y);
			ContentTran.sizeDelta			= anchsize;

			m_nCurrentPageNum				= 0;
			AdjustPageMarkPosition();

			for(int i = 0; i < m_nPageNum; ++i)
			{
				UserManualItem item			= list[i];
				var page					= page_list[i];
				page.Page_Title.text		= LocalizationManager.Instance.GetText(list[i].LOC_Page_Title);
				for(int j = 0; j< c_item_count_in_page; ++j)
				{
					// An empty icon path hides the slot; an icon that fails to load leaves the
					// slot as in the template.
					if(string.IsNullOrEmpty(item.Path_Icon[j]))
					{
						page.Item_Tran[j].gameObject.SetActive(false);
						continue;
					}

					Sprite icon					= Resources.Load<Sprite>(item.Path_Icon[j]);
					if(null == icon)
						continue;

					page.Item_Icon[j].sprite	= icon;
					page.Item_Descrition[j].text= LocalizationManager.Instance.GetText(item.LOC_Description[j]);

					RectTransform tran			= page.Item_Icon[j].gameObject.GetComponent<RectTransform>();
					// Icon is sized to the sprite's rect and then scaled by Icon_Scale.
					tran.sizeDelta				= new Vector2(icon.rect.width, icon.rect.height);
					tran.localScale				= Vector3.one * item.Icon_Scale[j];
				}


			}
		}

		public void OnStartDrag()
		{
			// Cancels any snap so the drag alone moves the content.
			m_bContentPosAdjust					= false;
			AdjustPageMarkPosition();
            SoundManager.PlaySFX("ui_tab", false, 0f, sfxPos: Vector3.zero);

        }

		public void OnStopDrag()
		{
			float anchor_x						= ContentTran.anchoredPosition.x;
			// At or beyond either end, only the page index and marker are set and no snap is
			// started.
			if(anchor_x >= 0)
			{
				m_nCurrentPageNum				= 0;
				AdjustPageMarkPosition();
				return;
			}
			else if(anchor_x <= -(ContentTran.sizeDelta.x - m_fPageOriginalWidth))
			{
				m_nCurrentPageNum				= m_nPageNum - 1;
				AdjustPageMarkPosition();
				return;
			}

			m_bContentPosAdjust					= true;

			// id_calc is the position in pages and is negative; Ceil rounds toward zero. Width
			// 1000, x -1300: id_calc -1.3, Ceil -1, fraction -0.3 gives page 1; at x -1700 the
			// fraction is -0.7, giving page 2. Above the velocity threshold, leftward motion gives
			// page 2 and rightward gives page 1, whatever the fraction.
			float id_calc						= anchor_x / m_fPageOriginalWidth;
			float integer_plus					= Mathf.Ceil(id_calc);

			//On the high-velocity state, use velocity be the sole judgement. 
			//On the low-velocity state, both pos and velocity will be calculated
			if(Mathf.Abs(m_fCurrentScrollVelocity) >= ScrollRectVelocityThreshold)
			{
				m_bContentPosAdjust				= true;
				if(m_fCurrentScrollVelocity <= 0)
				{
					m_nCurrentPageNum			= (int)(1		- integer_plus);
				}
				else
				{
					m_nCurrentPageNum			= (int)(			- integer_plus);
				}
			}
			else
			{
				float @decimal					= id_calc - integer_plus;
				if(@decimal <= -0.5)
				{
					m_nCurrentPageNum			= (int)(1		- integer_plus);
				}
				else
				{
					m_nCurrentPageNum			= (int)(			- integer_plus);
				}
			}

			// Clamped to a valid page, and the snap target x is derived from it.
			m_nCurrentPageNum					= Mathf.Clamp(m_nCurrentPageNum, 0, m_nPageNum - 1);
			m_fConentTargetPosX					= -m_fPageOriginalWidth * m_nCurrentPageNum;
		}

		public void OnClickClose()
		{
            // The close button passes the panel's own type to UIGeneralManager.ShowPanel;
            // OnHidePanel then destroys the panel.
            UIGeneralManager.Instance.ShowPanel(GetPanelType());
		}

		public override void OnHidePanel()
		{
            SoundManager.PlaySFX("ui_close", false, 0f, sfxPos: Vector3.zero);
			UIGeneralManager.Instance.DestroyPanel(GetPanelType()); 
		}

		public override bool IsPanelDestroyOnHide()
		{
			return true;
		}

		public override void OnDestroyPanel()
		{

		}
	}
}
