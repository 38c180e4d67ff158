/*
 * Shows an icon over one region of the globe while that region has an active region-requirement
 * reaction, and opens a description popup when the icon is clicked. Initialize builds a hidden
 * anchor object at the region's link point and subscribes to click events; OnDestroyIcon undoes
 * both. UpdateRRIcon first syncs wData with WorldManager's active reactions. It then projects the
 * anchor to the screen and fades, hides or scales the icon according to camera zoom and globe
 * tilt. The icon (iconContainer) and the popup (panelContainer) are toggled separately, and
 * _IsPopupShowing records whether the popup belongs on screen whenever the icon is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Cameras;


namespace Assets.Script.UI
{
	public class RequirementIcon : MonoBehaviour 
	{

		#region Interface

		public Image icon;

		public int regionId;
		[UnityEngine.HideInInspector]
		public GameObject regionObj;

		
		public bool isVisible
		{
			get
			{
				return (this.gameObject.activeSelf && (panelContainer.activeSelf || iconContainer.activeSelf));
			}
		}

		public void UpdateRRIcon()
		{
			_UpdateIcon();
		}

		#endregion


		#region MonoBehaviour  

		/// <summary>
		/// Safe to call again, because an existing anchor is destroyed and rebuilt. The anchor sits
		/// at the region's link point, faces the earth centre, and is then moved XOffset along its
		/// own x axis. Each call adds the click handlers again, and each OnDestroyIcon call removes
		/// one subscription of each.
		/// </summary>
		virtual public void Initialize()		
		{
			if (regionObj != null)
			{
				GameObject.Destroy(regionObj);
			}
			
			this.regionObj = new GameObject();
			this.regionObj.name = "RequirementIconPoint_" + this.regionId;
			this.regionObj.transform.position = WorldManager.Instance.GetRegionDictionary()[regionId].linkPointObject.transform.position;
			this.regionObj.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
			regionObj.transform.Translate(new Vector3(XOffset, 0, 0), Space.Self);

			this.completeAnim = iconContainer.GetComponent<Animator>();
			this.iconContainerCanvas = iconContainer.GetComponent<CanvasGroup>();
			this._IsPopupShowing = false;
			this.panelContainer.SetActive(false);
			this.iconContainer.SetActive(false);

			EventManager.Instance.OnClickEarth += OnClickEarth;
			EventManager.Instance.OnClickScreen += OnClickScreen;
		}

		/// <summary>
		/// Any click outside this icon's hierarchy closes the popup. A null hit object counts as
		/// outside. Clicks on the icon's own children, where OnClick does the toggling, and clicks
		/// on objects tagged TimeBoard leave the popup open.
		/// </summary>
		protected void OnClickScreen(object sender, ScreenClickEventArgs args)
		{
			if (args.onClickGameObj != null)
			{
				if (args.onClickGameObj.transform.IsChildOf(this.transform) || 
				    args.onClickGameObj.tag == "TimeBoard")
				{
					return;
				}
			}

			HidePopup();
		}

		protected void OnClickEarth(object obj, EarthClickEventArgs args)
		{
			HidePopup();
		}

		/// <summary>
		/// Order matters: _CheckRRState must refresh wData before positioning and the popup text
		/// read it. On a false return the method stops, and any end animation is positioned by
		/// _CheckRRState itself. The progress fill is refreshed only when _RealizeIconPosition
		/// reports that the icon was placed on screen.
		/// </summary>
		void _UpdateIcon()
		{
			if (!_CheckRRState())
			{
				return;
			}
			
			bool bOnTheBackOfEarth = _RealizeIconPosition();
			if(bOnTheBackOfEarth)
			{
				_RealizeBackImage();
			}

			if (this._IsPopupShowing)
			{
				this._UpdatePopupPanel();
			}
		}
		
		/// <summary>
		/// Takes the last REGION_REQUIREMENT reaction for this region in activeReactionList as
		/// wData. When a requirement appears while wData is null, a pending hide left from an
		/// earlier ending is cancelled, and an icon container that is already active is switched
		/// off and on, which resets its Animator. When no reaction matches but wData was set, the
		/// requirement has just ended. The success or fail trigger then fires according to
		/// wData.result, the container is hidden 2.5 s later, wData is cleared and the popup
		/// closes.
		/// </summary>
		virtual protected bool _CheckRRState()
		{
			bool bHasRR = false;
			for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++ )
			{
				var type = WorldManager.Instance.activeReactionList[i].type;

				if (type != WorldReactionType.REGION_REQUIREMENT)
				     continue;

				if (WorldManager.Instance.activeReactionList[i].affectRegionId == this.regionId)
				{
					bHasRR = true;
					if (this.wData == null)
					{
						if (this.hideIconRoutine != null)
						{
							this.StopCoroutine(this.hideIconRoutine);
							this.hideIconRoutine = null;
						}
						if (iconContainer.activeSelf)
						{
							iconContainer.SetActive(false);
							iconContainer.SetActive(true);
						}
					}

					this.wData = WorldManager.Instance.activeReactionList[i];
				}
			}
		
			if (!bHasRR)
			{
				if (this.wData != null)
				{
					if(this.completeAnim != null)
					{
						this.playAnim = true;
						this.completeAnim.StopPlayback();
						if (this.wData.result == WorldReactionData.ResultType.SUCCESS)
						{
							this.completeAnim.SetTrigger("success");
						}
						else
						{
							this.completeAnim.SetTrigger("fail");
						}
					}

					this.hideIconRoutine = this.StartCoroutine(this.HideIconContainer());
					this.wData = null;
				}
				this.HidePopup();
			}
			// While the end animation plays, the icon keeps following the globe even though
			// _UpdateIcon stops after the false return.
			if(this.playAnim)
			{
				_RealizeIconPosition();
			}
			return bHasRR;
		}

		protected Animator completeAnim;
		protected bool playAnim = false;
		protected Coroutine hideIconRoutine;

		/// <summary>
		/// Clearing playAnim after hiding stops _CheckRRState from repositioning the finished icon.
		/// </summary>
		protected IEnumerator HideIconContainer()
		{
			yield return new WaitForSeconds(2.5f);
			iconContainer.SetActive(false);
			this.playAnim = false;
		}

		/// <summary>
		/// Opens the ability panel on the tab of the requirement's region. Does nothing while
		/// WorldManager.IsSequenceStart is set or while no requirement is held.
		/// </summary>
		public void OnClickShortcutButton()
		{
			if (WorldManager.Instance.IsSequenceStart)
				return;

			if (this.wData == null)
	               return;

			var panel = (Panel_AbilityMap) UIManager.Instance.ShowPanel (UIPanelType.InGame_Ability, true);
			panel.OnChooseTab (this.wData.affectRegionId, true);
		}

		private Vector3 GetHintWorldPos(Vector3 earthPos, Vector3 cameraPos, Vector3 disaterPos)
		{
			// earthcenter to camera
			var earthToCamera   = earthPos - cameraPos;

			Vector3 earthToDisaster = disaterPos - earthPos;

			// project point onto plane
			float projectedVal = Vector3.Dot(earthToCamera, earthToDisaster);
			var projRatio = projectedVal / earthToCamera.sqrMagnitude;
			
			// get projected earthToDisaster
			var projectedOnePoint = earthToCamera * projRatio ;
			
			var p = earthToDisaster - projectedOnePoint;
			var pp = p.normalized ;
			
			// compute distance of point in the curve
			float eaethR      = 10*(6371/1000.0f);
			
			float eaethR2     = eaethR * eaethR;
			float camera2Eatr = earthToCamera.sqrMagnitude;
			
			float pLen2 = eaethR2 * camera2Eatr / (camera2Eatr - eaethR2);
			float pLen = Mathf.Sqrt(pLen2);

			var outPoint = pp * pLen + earthPos ;
			
			return outPoint;
		}
		
		/// <summary>
		/// Fills the progress image with the elapsed share of the countdown: countdownTurn 3 of
		/// maxCountdown 4 gives 1 - 0.75 = 0.25.
		/// </summary>
		void _RealizeBackImage()
		{
			if (this.wData == null)
				return;

			iconProgress.fillAmount = 1.0f - ( (float)wData.countdownTurn / (float)wData.maxCountdown );
		}

		/// <summary>
		/// Returns false and hides both containers when the region is turned too far from the
		/// camera or its screen point lies outside the margins. Otherwise it shows the icon (and
		/// the popup if it is open), sets alpha and scale, moves the icon to the point, and returns
		/// true.
		/// </summary>
		protected bool _RealizeIconPosition()
		{
			var offsetHeight = this.ZOffset ;  
			
			// Realize Icon Position
			
			// position from disaster -offsetHHeight{towards EarthCenter}
			Vector3 position = regionObj.transform.position - ( (CameraControl.Instance.EarthCenterPosition - regionObj.transform.position).normalized * offsetHeight ) ;
			
			Vector2 screenPos = CameraControl.Instance.targetCamera.WorldToScreenPoint(position);

			Vector3 dir = regionObj.transform.position - CameraControl.Instance.EarthCenterPosition;
			// Angle between the camera direction and the region direction, both taken from the
			// earth centre; 0 means the region faces the camera directly.
			var tilt    = Vector3.Angle( CameraControl.Instance.vectorEarthToCamera ,  dir) ;
			
			float farCameraFov = CameraControl.Instance.MaxSize;
			float nearCameraFov = CameraControl.Instance.MinSize;
			float minHideDegree = 82 ;
			
			float FOV = 15.0f;

			float fieldOfView 		= CameraControl.Instance.targetCamera.fieldOfView;
			// With zoom ratio t = (fov - MinSize) / (MaxSize - MinSize), the hide angle drops from
			// 82° at t = 0 to 67° at t = 1; at t = 0.5 it is 74.5°.
			float tiltDegree      = minHideDegree - ((fieldOfView - nearCameraFov) / (farCameraFov - nearCameraFov)) * FOV;
			
			float fixTiltDegree   = 10.0f;

			// The horizontal margin reuses panelHeightBuff, 40 px on each side. The bottom margin
			// is 60 px, and the top edge is not checked.
			if (tilt > tiltDegree || 
			    screenPos.x  > Screen.width + panelHeightBuff ||
			    screenPos.x  < 0 - panelHeightBuff ||
			    screenPos.y  < 0 - 60.0f) 
			{
				if (iconContainer.activeSelf)
				{
					iconContainer.SetActive(false);
				}
				if (panelContainer.activeSelf)
				{
					panelContainer.SetActive(false);
				}
				return false;
			}
			else if (tilt > tiltDegree - fixTiltDegree)
			{
				if (!iconContainer.activeSelf)
				{
					iconContainer.SetActive(true);
				}
				if (this._IsPopupShowing)
				{
					if (!panelContainer.activeSelf)
					{
						panelContainer.SetActive(true);
					}
					panelContainer.GetComponent<CanvasGroup>().alpha = (tiltDegree - tilt) / fixTiltDegree;
				}
				if(null == this.iconContainerCanvas)
				{
					this.iconContainerCanvas = this.iconContainer.GetComponent<CanvasGroup>();
				}
				this.iconContainerCanvas.alpha = (tiltDegree - tilt) / fixTiltDegree;
			}
			else 
			{
				if (!iconContainer.activeSelf)
				{
					iconContainer.SetActive(true);
				}
				if (this._IsPopupShowing)
				{
					if (!panelContainer.activeSelf)
					{
						panelContainer.SetActive(true);
					}
					panelContainer.GetComponent<CanvasGroup>().alpha = 1.0f;
				}
				if(null == this.iconContainerCanvas)
				{
					this.iconContainerCanvas = this.iconContainer.GetComponent<CanvasGroup>();
				}
				this.iconContainerCanvas.alpha = 1.0f;
			}
			
			Vector3 localPos;
			// Converts the screen point into a world position on the parent RectTransform's plane
			// as seen by the UI camera; that position is then assigned to this transform.
			RectTransformUtility.ScreenPointToWorldPointInRectangle(((RectTransform)this.transform.parent.GetComponent<RectTransform>()), screenPos, UIManager.Instance.UICamera, out localPos);
			
			// Scale falls from 1 when fully zoomed in to 0.5 when fully zoomed out. The popup's
			// scale is panelScale divided by this factor, so at 0.5 it becomes twice panelScale.
			float scaleFactor = (-((fieldOfView - nearCameraFov) / (farCameraFov - nearCameraFov)) / 2.0f + 1.0f);

			if(this._IsPopupShowing)
			{
				this.panelContainer.transform.localScale = new Vector3 (this.panelScale / scaleFactor, this.panelScale / scaleFactor, 1.0f);
			}

			this.transform.localScale = new Vector3 (scaleFactor, scaleFactor, 1.0f);

			if (this.transform.position != localPos)
			{
				this.transform.position = localPos;
			}

			return true;
		}

		/// <summary>
		/// Deactivates the HUD's description panel before opening this popup. The content goes on
		/// the side opposite the icon: below it when the icon's local y is above 20, above it
		/// otherwise; to the left when x is positive, to the right otherwise. The text is filled
		/// before the popup is activated, and SetLayout finishes sizing it a frame later.
		/// </summary>
		private void ShowPopup()
		{
			UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false);
			Panel_InGameHUD panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
			if(panel != null)
			{
				panel.DeactiveDescriptionPanel();
			}
			Vector3 tempLocalPos = this.panelContent.transform.localPosition;
			if (this.transform.localPosition.y > 20)
			{
				tempLocalPos.y = this.downY;
			}
			else
			{
				tempLocalPos.y = this.upY;
			}
			if (this.transform.localPosition.x > 0)
			{
				tempLocalPos.x = this.leftX;
			}
			else
			{
				tempLocalPos.x = this.rightX;
			}

			this.panelContent.transform.localPosition = tempLocalPos;
			this._UpdatePopupPanel();
			this._IsPopupShowing = true;

            if (!panelContainer.activeSelf)
			{
				panelContainer.SetActive(true);
			}
			StartCoroutine(SetLayout());

		}
		/// <summary>
		/// Waits one frame before reading any sizeDelta, so the reads happen in the frame after the
		/// text was set. Content height is title + text + image + time, plus the button when it is
		/// active, plus 40. Image, time and button are then stacked downward, with the image 10
		/// units below the text.
		/// </summary>
		private IEnumerator SetLayout()
		{
			yield return null;
			float totalHeight = panelTitle.GetComponent<RectTransform>().sizeDelta.y +
				panelText.GetComponent<RectTransform>().sizeDelta.y +
					panelImage.GetComponent<RectTransform>().sizeDelta.y +
					panelTime.GetComponent<RectTransform>().sizeDelta.y;
			if(panelButton.activeSelf)
			{
				totalHeight += panelButton.GetComponent<RectTransform>().sizeDelta.y;
			}
			totalHeight += panelHeightBuff;
			Vector2 newSize =  this.panelContent.GetComponent<RectTransform>().sizeDelta;
			this.panelContent.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize.x, totalHeight);
			Vector2 pos = panelImage.transform.localPosition;
			pos.y = panelText.transform.localPosition.y - panelText.GetComponent<RectTransform>().sizeDelta.y - localHeightBuff;
			panelImage.transform.localPosition = pos;
			pos = panelTime.transform.localPosition;
			pos.y = panelImage.transform.localPosition.y - panelImage.GetComponent<RectTransform>().sizeDelta.y;
			panelTime.transform.localPosition = pos;
			pos = panelButton.transform.localPosition;
			pos.y = panelTime.transform.localPosition.y - panelTime.GetComponent<RectTransform>().sizeDelta.y;
			panelButton.transform.localPosition = pos;
		}
		
		public void HidePopup() 
		{
			this._IsPopupShowing = false;
			if (panelContainer.activeSelf)
			{
				panelContainer.SetActive(false);
			}
		}
		
		public void OnClick()
		{
			if (WorldManager.Instance.IsSequenceStart)
				return;

			if (this._IsPopupShowing)
			{
				this.HidePopup();
			}
			else
			{
				this.ShowPopup();
			}
		}

		/// <summary>
		/// When modifyAblities is empty, the popup uses the profit texts and hides gotoButton.
		/// Otherwise it shows the button and passes the localized locGroupName as a second format
		/// argument. The region name comes from the key LOC_UI_Ability_Tab_ followed by
		/// affectRegionId, for example LOC_UI_Ability_Tab_3.
		/// </summary>
		protected virtual void _UpdatePopupPanel()
		{		
			if ( this.wData == null )
				return;

			string titleText = string.Empty;
			string contentText = string.Empty;

			if (this.wData.modifyAblities.Count == 0)
			{
				gotoButton.SetActive(false);
				titleText 	= LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_title_profit");
				contentText = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_description_profit"),
					LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_" + this.wData.affectRegionId));
			}
			else
			{
				if (!gotoButton.activeSelf)
				{
					gotoButton.SetActive(true);
				}
				titleText 	= LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_title");	
				contentText = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_description"),
				                            LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_" + this.wData.affectRegionId),
				                            LocalizationManager.Instance.GetText(this.wData.locGroupName));
			}		

			panelTitleText.text 	= titleText;
			panelContentText.text 	= contentText;
			panelTimeText.text 		= string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_countdown"), this.wData.countdownTurn);
		}

		/// <summary>
		/// Counterpart to Initialize: destroys the anchor and removes the click handlers, so
		/// EventManager stops calling into a discarded icon.
		/// </summary>
		public void OnDestroyIcon()
		{
			if (regionObj != null)
			{
				GameObject.Destroy(regionObj);
			}
			regionObj = null;

			EventManager.Instance.OnClickEarth -= OnClickEarth;
			EventManager.Instance.OnClickScreen -= OnClickScreen;

		}
		#endregion

		


		#region Local Variable & Notify

		public GameObject panelContent;
		public Text panelTitleText;
		public Text panelContentText;
		public Text panelTimeText;
		public Image iconProgress;

		public GameObject panelContainer;
		public GameObject iconContainer;

		public GameObject gotoButton;

		/// <summary>
		/// panelHeightBuff serves twice: as the screen-edge margin in _RealizeIconPosition and as
		/// extra popup height in SetLayout. localHeightBuff is the gap below the text.
		/// </summary>
		const float panelHeightBuff = 40;
		const float localHeightBuff = 10;

		protected CanvasGroup iconContainerCanvas;


		protected bool _IsPopupShowing = false;

		/// <summary>
		/// The active requirement for this region, or null when there is none; most methods return
		/// early on null.
		/// </summary>
		protected WorldReactionData wData;
		#region Translate

		public GameObject panelTitle;
		public GameObject panelText;
		public GameObject panelImage;
		public GameObject panelTime;
		public GameObject panelButton;
		//====== Hint Panel Graph ======
		public float panelScale = 1.0f;
		
		/// <summary>
		/// Local positions for panelContent, chosen by ShowPopup according to which side of its
		/// parent the icon sits on.
		/// </summary>
		public float downY  = -50.0f;
		public float upY = 143.0f;
		
		public float leftX = -243.0f;
		public float rightX = 243.0f;
		
		/// <summary>
		/// ZOffset lifts the projected point outward from the surface in _RealizeIconPosition;
		/// XOffset shifts the anchor sideways in Initialize.
		/// </summary>
		public float ZOffset = 0.1f;
		public float XOffset = -15;
		#endregion
        #endregion
    }
}
