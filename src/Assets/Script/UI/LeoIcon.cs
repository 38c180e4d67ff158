/*
 * Draws a screen-space marker, and a click-toggled description popup, for a character that sits at
 * or travels between points on a globe. Initialize subscribes to earth and screen clicks;
 * OnDestroyIcon removes those handlers. UpdateLeoIcon is the recurring entry point: it checks the
 * character's ActiveState, places or hides the marker by how far round the globe it is, and shows
 * an edge hint when the marker is hidden. Otherwise it refreshes the state images and, while the
 * popup is open, its text. LeoIcon_Scenario4 overrides the image and text steps for follower
 * actions and posts a news entry when helping or blocking starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;
using Assets.Script.Localization;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Utilities;

namespace Assets.Script.UI
{
	public class LeoIcon : MonoBehaviour
	{
		/// <summary>
		/// True only if this object is active and either the popup panel or the marker is itself
		/// active; a hidden parent is not checked.
		/// </summary>
		public bool isVisible
		{
			get { return gameObject.activeSelf && (panelContainer.activeSelf || iconContainer.activeSelf); }
		}

		public void UpdateLeoIcon()
		{
			UpdateIcon();
		}

		/// <summary>
		/// Used twice: as extra padding in the popup height and as the lowest marker height above a
		/// city.
		/// </summary>
		private const float panelHeightBuff = 60f;
		/// <summary>
		/// Used twice: as the angle the visibility limit shrinks by at maximum zoom-out, and as the
		/// vertical gap between stacked popup parts.
		/// </summary>
		private const float localHeightBuff = 15f;

		public GameObject panelContent;
		public GameObject panelBarObj;
		public Text panelText;
		public Image panelBarProgress;
		public GameObject panelImage;
		public GameObject panelTitle;
		public GameObject panelContainer;
		public GameObject iconContainer;
		public GameObject hintContainer;
		public GameObject LeoActive;
		public GameObject LeoPrepare;
		public GameObject leoForbit;
		public Image leoPrepareProgress;
		public Image leoLeaveProgress;

		public GameObject labImage;
		public GameObject awarenessImage;
		public GameObject carbonImage;
		public GameObject WheelObj;
		public Animation WheelAnim;

		[HideInInspector]
		public CharacterLeo LeoObj;
		[HideInInspector]
		public Panel_SourceBillboard billBoard;
		/// <summary>
		/// Spawned at most once, when the character first goes inactive; nothing here clears it, so
		/// later deactivations spawn no second effect.
		/// </summary>
		protected GameObject destroyVfx;

		public float downY = 50;
		public float upY = 250;
		public float leftX = -243;
		public float rightX = 243;

		/// <summary>
		/// Distance the tracked point is pushed outward from the earth centre before projecting to
		/// the screen.
		/// </summary>
		public float ZOffset = 0.1f;

		protected bool _IsPopupShowing;

		/// <summary>
		/// Must run before any click can close the popup; pair it with OnDestroyIcon so the
		/// EventManager handlers are removed.
		/// </summary>
		public virtual void Initialize()
		{
			_IsPopupShowing = false;
			panelContainer.SetActive(false);
			EventManager.Instance.OnClickEarth += OnClickEarth;
			EventManager.Instance.OnClickScreen += OnClickScreen;
		}

		private void OnClickScreen(object sender, ScreenClickEventArgs args)
		{
			if(args.onClickGameObj != null)
			{
				// Clicks on this icon's own children or on objects tagged TimeBoard leave the
				// popup open; any other click, or a click on nothing, closes it.
				if (args.onClickGameObj.transform.IsChildOf(transform) || args.onClickGameObj.tag == "TimeBoard")
				{
					return;
				}
			}
			
			HidePopup();
		}

		private void OnClickEarth(object obj, EarthClickEventArgs args)
		{
			HidePopup();
		}

		/// <summary>
		/// Order matters: the state check may hide everything and stop; positioning decides between
		/// the edge hint and the marker; images and popup text refresh only while the marker is on
		/// view.
		/// </summary>
		private void UpdateIcon()
		{
			if (!_CheckLeoState())
			{
				return;
			}

			bool flag = _RealizeIconPosition();
			if (!flag)
			{
				ShowLeoHint();
				return;
			}

			HideLeoHint();
	
			_RealizeBackImage();

			if (_IsPopupShowing)
			{
				_UpdatePopupPanel();
			}

		}

		/// <summary>
		/// Returns true while ActiveState is positive. At zero or below it hides the marker, popup
		/// and hint; the first time the marker was still visible, it also plays a destroy effect on
		/// the city's billboard icon.
		/// </summary>
		protected virtual bool _CheckLeoState()
		{
			int activeState = LeoObj.ActiveState;
			if (activeState > 0)
			{
				if (LeoObj.IsTraveling)
				{
					HidePopup();
				}
			}
			else
			{
				if (iconContainer.activeSelf)
				{
					iconContainer.SetActive(false);

					if (destroyVfx == null && LeoObj.cityObj != null)
					{
						SourceIcon si = billBoard.GetSourceIcon(LeoObj.cityObj.m_sourceId);
						if (si == null)
						{
							Debug.LogWarning("Can't find the city icon for city destroy vfx!");
						}
						else
						{
							destroyVfx = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.VFX_CITY_DESTROY);
							destroyVfx.transform.SetParent(si.source.transform);
							destroyVfx.transform.localPosition = Vector3.zero;
							destroyVfx.transform.localScale = Vector3.one;
							// LookAt is done before the spin below so the effect faces the earth
							// centre first.
							destroyVfx.transform.LookAt(GameConstConfig.earthcenter); // if look at fron the start, the vfx may miss the target.

							// Spins the effect about its own forward axis until its up vector
							// lines up with the cross of world up and the city's direction from
							// the earth centre. The sign from the triple product picks the turning
							// direction.
							Vector3 from = si.source.transform.position - GameConstConfig.earthcenter;
							Vector3 to = Vector3.up; 
							Vector3 axis = Vector3.Cross(to, from); 
							Vector3 front = destroyVfx.transform.up;
							float angle = Vector3.Angle(axis, front); 
							float sign = (Vector3.Dot(Vector3.Cross(front,axis), from) < 0) ? 1 : -1; 
							destroyVfx.transform.Rotate(Vector3.forward, angle * sign, Space.Self);
								
							destroyVfx.SetActive(true);
							VFXCityDestroy vfx = destroyVfx.GetComponent<VFXCityDestroy>();
							if (vfx != null)
							{
								vfx.Initialize(si);
							}
							// Lets the spawned effect follow the world's play speed.
							WorldManager.Instance.InitializeObjectPlaySpeed(destroyVfx);
						}
					}
				}
				HidePopup();
				HideLeoHint();
			}
				
			return activeState > 0;
		}
		
		/// <summary>
		/// Places the hint at the globe edge in the character's direction and turns its right axis
		/// toward the projected earth centre. The inverse scale cancels this object's zoom scale so
		/// the hint keeps a fixed size.
		/// </summary>
		protected virtual void ShowLeoHint()
		{
			Camera earthCam = CameraControl.Instance.targetCamera;
			Camera camera0 = UIManager.Instance.UICamera;
			Vector3 earthPos = WorldManager.Instance.m_planetEarth.position;
			Vector3 earthPosInCam = earthCam.WorldToScreenPoint(earthPos); 
			earthPosInCam.z = 0;
			Vector3 earthUiPos = Vector3.zero;	
			RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), earthPosInCam, camera0, out earthUiPos);
			Vector3 leoPos = this.LeoObj.transform.position;
			Vector3 hintWorldPos = GetHintWorldPos(earthPos, earthCam.transform.position, leoPos);
			Vector3 hintPosInCam = earthCam.WorldToScreenPoint(hintWorldPos);
			Vector3 hintUiPos = Vector3.zero;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), hintPosInCam, camera0, out hintUiPos);

			Vector3 dir = (earthUiPos - hintUiPos).normalized;
			hintContainer.transform.position = hintUiPos;
			hintContainer.transform.right = dir;
			hintContainer.transform.localScale = new Vector3(1 / transform.localScale.x, 1 / transform.localScale.y, 1 / transform.localScale.z);
			if (!hintContainer.activeSelf)
			{
				hintContainer.SetActive(true);
			}
		}

		protected virtual void HideLeoHint()
		{
			if (hintContainer.activeSelf)
			{
				hintContainer.SetActive(false);
			}
		}

		public void OnClickShortcut()
		{
			if (WorldManager.Instance.IsSequenceStart)
			{
				return;
			}

			CameraControl.Instance.SetCameraLookEarthPosition(this.LeoObj.transform.position, CameraControl.Instance.targetCamera.fieldOfView);
		}

		/// <summary>
		/// Takes the character's offset from earthPos and removes its part along the
		/// camera-to-earth line, leaving a direction n across the view. B is then placed along n at
		/// the distance where a line from the camera just grazes a sphere of radius R about
		/// earthPos: EB² = R²·|EC|² / (|EC|² − R²). If |EC|² is 4R², EB ≈ 1.155R. The camera must
		/// be farther than R from earthPos, or the square root gets a negative value. A character
		/// straight on the view axis gives a zero n, and B is earthPos.
		/// </summary>
		protected Vector3 GetHintWorldPos(Vector3 earthPos, Vector3 cameraPos, Vector3 disaterPos)
		{
			Vector3 EC = earthPos - cameraPos;
			Vector3 ES = disaterPos - earthPos;
			float EcES = Vector3.Dot(EC, ES);
			float k = EcES / EC.sqrMagnitude;
			Vector3 projection = EC * k; 
			Vector3 targetDis = ES - projection;
			Vector3 n = targetDis.normalized;
			float R = 63.71f;
			float HB = R * R;
			float EC_Sqrt = EC.sqrMagnitude;
			float EB_Sqrt = HB * EC_Sqrt / (EC_Sqrt - HB);
			float EB = Mathf.Sqrt(EB_Sqrt);
			Vector3 EB_vector = n * EB;
			Vector3 B = EB_vector + earthPos;
			return B;

		}

		/// <summary>
		/// ActiveState 2 shows the active image, 1 shows the preparing image with its countdown
		/// fill, and anything else hides both.
		/// </summary>
		protected virtual void _RealizeBackImage()
		{
			if (LeoObj.ActiveState == 2)
			{
				// Crossfade: on the first active frame, LeoPrepare gets its Hide trigger. On later
				// frames it is deactivated once its CanvasGroup alpha has reached 0.
				if (!LeoActive.activeSelf)
				{
					LeoActive.SetActive(true);
					LeoPrepare.GetComponent<Animator>().SetTrigger("Hide");
				}
				else if (LeoPrepare.GetComponent<CanvasGroup>().alpha == 0f)
				{
					LeoPrepare.SetActive(false);
				}

				if (!LeoObj.IsTraveling)
				{
					carbonImage.SetActive(false);
					awarenessImage.SetActive(false);
					labImage.SetActive(false);

					// Each call clears all three mode images first, so only the current mode's
					// image is left on; an unlisted mode shows none.
					switch(WorldManager.Instance.PM_LeoActionMode)
					{
						case 1:
							carbonImage.SetActive(true);
							break;
						case 2:
							awarenessImage.SetActive(true);
							break;
						case 3:
							labImage.SetActive(true);
							break;
						case 4:
							awarenessImage.SetActive(true); // special
							break;
					}

					WheelObj.SetActive(true);
					// Wheel speed grows with Influence, so Influence 0.5 gives 1.5, while mode 3
					// always uses 1. Either way it is multiplied by the game's time factor.
					float  speed = 3 * LeoObj.Influence;
					if(WorldManager.Instance.PM_LeoActionMode == 3) // lab print
					{
						
						speed = 1f;
					}
					
					foreach(AnimationState state in WheelAnim)
					{
						state.speed = speed * TimeManager.Instance.timeFactor;
					}

					// Fill grows as the action interval counts down; interval 3 of max 12 gives
					// 0.75.
					leoLeaveProgress.fillAmount = 1 - (float)WorldManager.Instance.PM_LeoCurrentActionInterval / (float)WorldManager.Instance.PM_LeoCurrentActionInterval_Max;
				}
				else
				{
					leoLeaveProgress.fillAmount = 0;
					WheelObj.SetActive(false);
				}

				if (LeoObj.currentState == LeoState.DISABLE)
				{
					leoForbit.SetActive(true);
				}
				else
				{
					leoForbit.SetActive(false);
				}
			}
			else if (LeoObj.ActiveState == 1)
			{
				// Same countdown fill, driven by the disappear wait; wait 2 of max 8 gives 0.75.
				leoPrepareProgress.fillAmount = 1 - (float)WorldManager.Instance.PM_LeoCurrentDisappearWait / (float)WorldManager.Instance.PM_LeoCurrentDisappearWait_Max;
				LeoActive.SetActive(false);
				if (!LeoPrepare.activeSelf)
				{
					LeoPrepare.SetActive(true);
					LeoPrepare.GetComponent<Animator>().SetTrigger("Play");
				}
				else if (LeoPrepare.GetComponent<CanvasGroup>().alpha == 0f)
				{
					// Replays the appear animation if a fade-out had already brought the prepare
					// image to zero alpha.
					LeoPrepare.GetComponent<Animator>().SetTrigger("Play");
				}

			}
			else
			{
				LeoActive.SetActive(false);
				LeoPrepare.SetActive(false);
			}
		}

		/// <summary>
		/// Returns false, with marker and panel hidden, when the character is too far round the
		/// globe or off screen by more than 40 px at the sides or 60 px below; the top is not
		/// checked. Otherwise it shows the marker, fades it near the limit, scales it by zoom and
		/// moves it.
		/// </summary>
		protected virtual bool _RealizeIconPosition()
		{
			Vector3 pos;
			if (!LeoObj.IsTraveling && LeoObj.StaySourceId != -1)
			{
				// Refreshes the cached city node when it is missing or no longer matches the stay
				// id, then snaps the character onto that city.
				if (LeoObj.cityObj == null || LeoObj.cityObj.m_sourceId != LeoObj.StaySourceId)
				{
					LeoObj.cityObj = WorldManager.Instance.GetSourceNode(LeoObj.StaySourceId);
				}
				
				pos = LeoObj.cityObj.transform.position - (CameraControl.Instance.EarthCenterPosition - LeoObj.cityObj.transform.position).normalized * ZOffset;
				LeoObj.transform.position = LeoObj.cityObj.transform.position;
			}
			else
			{
				pos = LeoObj.transform.position - (CameraControl.Instance.EarthCenterPosition - LeoObj.transform.position).normalized * ZOffset;
			}

			// The assignment to Vector2 drops the screen depth, so points behind the camera are
			// caught by the angle test, not here.
			Vector2 posScreen = CameraControl.Instance.targetCamera.WorldToScreenPoint(pos);
			Vector3 posLocal = LeoObj.transform.position - CameraControl.Instance.EarthCenterPosition;
			float rotYAngle = Vector3.Angle(CameraControl.Instance.vectorEarthToCamera, posLocal);
			// The angle limit shrinks with zoom: field of view at MinSize gives 82°, at MaxSize
			// 67°.
			float maxRotY = 82f - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * localHeightBuff;
			float showRotTransformRange = 10f;

			if (rotYAngle > maxRotY || posScreen.x > Screen.width + 40 || posScreen.x < -40 || posScreen.y < -60)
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
			else if (rotYAngle > maxRotY - showRotTransformRange)
			{
				if (!iconContainer.activeSelf)
				{
					iconContainer.SetActive(true);
				}

				if (_IsPopupShowing)
				{
					if (!panelContainer.activeSelf)
					{
						panelContainer.SetActive (true);
					}
					panelContainer.GetComponent<CanvasGroup>().alpha = (maxRotY - rotYAngle) / showRotTransformRange;
				}

				iconContainer.GetComponent<CanvasGroup>().alpha = (maxRotY - rotYAngle) / showRotTransformRange;
			}
			else
			{
				if (!iconContainer.activeSelf)
				{
					iconContainer.SetActive(true);
				}

				if (_IsPopupShowing)
				{
					if (!panelContainer.activeSelf)
					{
						panelContainer.SetActive(true);
					}
					panelContainer.GetComponent<CanvasGroup>().alpha = 1;
				}

				iconContainer.GetComponent<CanvasGroup>().alpha = 1;
			}

			// Scale runs from 1 at MinSize field of view down to 0.5 at MaxSize.
			float finalScale = -(CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 2f + 1;
	
			if (_IsPopupShowing)
			{
				// The panel gets the reciprocal scale, so the popup keeps its size while the
				// marker shrinks.
				panelContainer.transform.localScale = new Vector3(1/finalScale, 1/finalScale, 1);
			}

			transform.localScale = new Vector3(finalScale, finalScale, 1);

			float localHeight = 0;


			// At a city the marker sits above the city's billboard icon. The height is 60, 69 or
			// 82 by the city's CityInitHealthPoint against CityState1 and CityState2, or 156 when
			// that icon's buttonContainer2 is showing, always scaled by finalScale.
			if (!LeoObj.IsTraveling && LeoObj.StaySourceId != -1)
			{
				Vector3 newPos;
				SourceIcon point = billBoard.GetSourceIcon(LeoObj.cityObj.m_sourceId);
				newPos = point.transform.localPosition;
				if (LeoObj.cityObj.CityInitHealthPoint <= WorldManager.Instance.CityState1)
				{
					localHeight = panelHeightBuff;
				}
				else if (LeoObj.cityObj.CityInitHealthPoint <= WorldManager.Instance.CityState2)
				{
					localHeight = 69f;
				}
				else
				{
					localHeight = 82f;
				}

				if (point.buttonContainer2.activeSelf)
				{
					localHeight = 156f;
				}

				newPos.y += localHeight * finalScale;

				if (transform.localPosition != newPos)
				{
					transform.localPosition = newPos;
				}
			}
			else
			{
				Vector3 newPos;
				// While travelling, the screen point is mapped into the parent rectangle through
				// the UI camera.
				RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), posScreen, UIManager.Instance.UICamera, out newPos);
				if (transform.position != newPos)
				{
					transform.position = newPos;
				}
			}

			return true;
		}

		/// <summary>
		/// Puts the popup content in the quadrant facing the screen centre. If the marker's local y
		/// is above 20 it uses downY, else upY; if its x is positive it uses leftX, else rightX.
		/// </summary>
		private void ShowPopup()
		{
			UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false, false);
			Panel_InGameHUD InGamePanel =  UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
			if (InGamePanel != null)
			{
				InGamePanel.DeactiveDescriptionPanel();
			}
			Vector3 pos = panelContent.transform.localPosition;
			if (transform.localPosition.y > 20)
			{
				pos.y = downY;
			}
			else
			{
				pos.y = upY;
			}

			if (transform.localPosition.x > 0)
			{
				pos.x = leftX;
			}
			else
			{
				pos.x = rightX;
			}

			panelContent.transform.localPosition = pos;

			// Text is filled before activation so the layout pass below measures the new content.
			_UpdatePopupPanel();

			_IsPopupShowing = true;

			if(!panelContainer.activeSelf)
			{
				panelContainer.SetActive(true);
			}

			// Sizes are read a frame later by SetLayout.
			StartCoroutine(SetLayout());
		}

		/// <summary>
		/// Waits one frame so the sizes below reflect the new text. Then it sets the content height
		/// to title, text, image, bar if shown, plus padding, and stacks the image under the text
		/// and the bar under the image with 15-unit gaps.
		/// </summary>
		protected IEnumerator SetLayout()
		{
			yield return null;

			float totalHeight = panelTitle.GetComponent<RectTransform>().sizeDelta.y + panelText.GetComponent<RectTransform>().sizeDelta.y + panelImage.GetComponent<RectTransform>().sizeDelta.y;
			if (panelBarObj.activeSelf)
			{
				totalHeight += panelBarObj.GetComponent<RectTransform>().sizeDelta.y;
			}

			totalHeight += panelHeightBuff;

			Vector2 newSize = panelContent.GetComponent<RectTransform>().sizeDelta;
			panelContent.GetComponent<RectTransform>().sizeDelta = new Vector2(newSize.x, totalHeight);
			
			Vector2 pos = panelImage.transform.localPosition;
			pos.y = panelText.transform.localPosition.y - panelText.GetComponent<RectTransform>().sizeDelta.y - localHeightBuff;
			panelImage.transform.localPosition = pos;

			pos = panelBarObj.transform.localPosition;
			pos.y = panelImage.transform.localPosition.y - panelImage.GetComponent<RectTransform>().sizeDelta.y - localHeightBuff;
			panelBarObj.transform.localPosition = pos;

		}

		public void HidePopup()
		{
			_IsPopupShowing = false;
			if (panelContainer.activeSelf)
			{
				panelContainer.SetActive(false);
			}
		}

		/// <summary>
		/// Toggles the popup; ignored while WorldManager reports a sequence running.
		/// </summary>
		public void OnClick()
		{
			if (WorldManager.Instance.IsSequenceStart)
			{
				return;
			}
			
			if (_IsPopupShowing)
			{
				HidePopup();
			}
			else
			{
				ShowPopup();
			}
		}

		/// <summary>
		/// Active state: modes 1, 2 and 4 show the influence bar and mode 3 hides it; each puts the
		/// remaining action interval into its localized text. Other modes leave the text unchanged.
		/// Any other state shows the disappear wait and hides the bar.
		/// </summary>
		protected virtual void _UpdatePopupPanel()
		{
			if (LeoObj.ActiveState == 2)
			{
				panelBarProgress.fillAmount = LeoObj.Influence;
				switch(WorldManager.Instance.PM_LeoActionMode)
				{
					case 1:
						panelBarObj.SetActive(true);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Reduce_Carbon"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					case 2:
						panelBarObj.SetActive(true);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Increase_Awareness"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					case 3:
						panelBarObj.SetActive(false);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Build_Lab"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					case 4:
						panelBarObj.SetActive(true);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Increase_Awareness"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					default:
						break;
				}

			}
			else
			{
				panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Prepare"), WorldManager.Instance.PM_LeoCurrentDisappearWait.ToString());
				panelBarObj.SetActive(false);
			}
		}

		/// <summary>
		/// Clears the character reference and unsubscribes the handlers added in Initialize;
		/// UpdateLeoIcon must not run afterwards.
		/// </summary>
		public virtual void OnDestroyIcon()
		{
			LeoObj = null;
			EventManager.Instance.OnClickEarth -= OnClickEarth;
			EventManager.Instance.OnClickScreen -= OnClickScreen;
		}
	}

	public class LeoIcon_Scenario4 : LeoIcon
	{
		public GameObject CarbonFollower;
		public GameObject CCSFollower;
		public GameObject SpecialFollower;
		public GameObject AwarenessFollower;
		public GameObject HelpObj;
		public GameObject AgainstObj;

		/// <summary>
		/// Assumes WorldManager.Instance is a WorldManager_Scenario4; otherwise the cast throws.
		/// Offsets the marker when the city it stays at is in the follower record list.
		/// </summary>
		protected override void _RealizeBackImage()
		{
			Assets.Script.Manager.WorldManager_Scenario4 wm4 = (Assets.Script.Manager.WorldManager_Scenario4)WorldManager.Instance;
			if (wm4.PM_LeoFollower_RecordList.Contains(LeoObj.StaySourceId) && !LeoObj.IsTraveling)
			{
				iconContainer.transform.localPosition =  new Vector3 (66 , 36, 0);
			}
			else
			{
				iconContainer.transform.localPosition =  new Vector3 (0, 0, 0);
			}

			if (LeoObj.ActiveState == 2)
			{
				if (!LeoActive.activeSelf)
				{
					LeoActive.SetActive(true);
					LeoPrepare.GetComponent<Animator>().SetTrigger("Hide");
				}
				else if (LeoPrepare.GetComponent<CanvasGroup>().alpha == 0f)
				{
					LeoPrepare.SetActive(false);
				}

				// Follower images are cleared each call so only the current mode's one stays on.
				// Modes 5 and 6 hide the wheel instead and show the help or against image.
				if (!LeoObj.IsTraveling)
				{
					CarbonFollower.SetActive(false);
					AwarenessFollower.SetActive(false);
					CCSFollower.SetActive(false);
					SpecialFollower.SetActive(false);


					if (!WheelObj.activeSelf)
					{
						WheelObj.SetActive(true);
					}

					switch(WorldManager.Instance.PM_LeoActionMode)
					{
						case 1:
							CarbonFollower.SetActive(true);
							HelpObj.SetActive(false);
							AgainstObj.SetActive(false);
							break;
						case 2:
							AwarenessFollower.SetActive(true);
							HelpObj.SetActive(false);
							AgainstObj.SetActive(false);
							break;
						case 3:
							CCSFollower.SetActive(true);
							HelpObj.SetActive(false);
							AgainstObj.SetActive(false);
							break;
						case 4:
							SpecialFollower.SetActive(true);
							HelpObj.SetActive(false);
							AgainstObj.SetActive(false);
							break;

						case 5:
							WheelObj.SetActive(false);
							// The activeSelf gate posts the news entry once per activation, not
							// every update; leaving the mode or travelling hides the image and
							// re-arms it.
							if (!HelpObj.activeSelf)
							{
								AddLeoDoFollowerToTopNews(true);
								HelpObj.SetActive(true);
							}
							AgainstObj.SetActive(false);
							break;

						case 6:
							WheelObj.SetActive(false);
							if (!AgainstObj.activeSelf)
							{
								AddLeoDoFollowerToTopNews(false);
								AgainstObj.SetActive(true);
							}
							HelpObj.SetActive(false);
							break;		
					}
					// Speed is fixed here, scaled only by the time factor.
					float  speed = 1f;
					foreach(AnimationState state in WheelAnim)
					{
						state.speed = speed * TimeManager.Instance.timeFactor;
					}

					leoLeaveProgress.fillAmount = 1 - (float)WorldManager.Instance.PM_LeoCurrentActionInterval / (float)WorldManager.Instance.PM_LeoCurrentActionInterval_Max;

				}
				else
				{
					leoLeaveProgress.fillAmount = 0;
					WheelObj.SetActive(false);
					AgainstObj.SetActive(false);
					HelpObj.SetActive(false);
				}

				if (LeoObj.currentState == LeoState.DISABLE)
				{
					leoForbit.SetActive(true);
				}
				else
				{
					leoForbit.SetActive(false);
				}
			}
			else if (LeoObj.ActiveState == 1)
			{
				leoPrepareProgress.fillAmount = 1 - (float)WorldManager.Instance.PM_LeoCurrentDisappearWait / (float)WorldManager.Instance.PM_LeoCurrentDisappearWait_Max;
				LeoActive.SetActive(false);
				if (!LeoPrepare.activeSelf)
				{
					LeoPrepare.SetActive(true);
					LeoPrepare.GetComponent<Animator>().SetTrigger("Play");
				}
				else if (LeoPrepare.GetComponent<CanvasGroup>().alpha == 0f)
				{
					LeoPrepare.GetComponent<Animator>().SetTrigger("Play");
				}

			}
			else
			{
				LeoActive.SetActive(false);
				LeoPrepare.SetActive(false);
			}
		}

		/// <summary>
		/// Finds the region whose source nodes contain the stay id; the last match wins, and region
		/// 0 is used if none match. It then posts a help or block news entry carrying the city's
		/// localization key.
		/// </summary>
		private void AddLeoDoFollowerToTopNews(bool good)
		{
			int regionId = 0;
			foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
			{
				if (region.sourceNodeDictionary.ContainsKey(LeoObj.StaySourceId))
				{
					regionId = region.regionId;
				}
			}
			string cityLocKey = "LOC_City_" + LeoObj.StaySourceId.ToString();
			List<string> citynames = new List<string>();
			citynames.Add(cityLocKey);
			if (good)
			{
				WorldManager.Instance.AddToTopNewsList(regionId, citynames, ENewsType.A, ENamePosition.BEHIND, ELocType.HELP_FOLLOWER, ENewsArea.REGION, TimeManager.Instance.GameTime);
			}
			else
			{
				WorldManager.Instance.AddToTopNewsList(regionId, citynames, ENewsType.A, ENamePosition.BEHIND, ELocType.BLOCK_FOLLOWER, ENewsArea.REGION, TimeManager.Instance.GameTime);
			}
		}

		/// <summary>
		/// Every action mode hides the bar and shows its own localized text with the remaining
		/// interval; unlisted modes leave the text unchanged.
		/// </summary>
		protected override void _UpdatePopupPanel()
		{
			if (LeoObj.ActiveState == 2)
			{
				panelBarProgress.fillAmount = LeoObj.Influence;
				switch(WorldManager.Instance.PM_LeoActionMode)
				{
					case 1:
						panelBarObj.SetActive(false);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_RecruitFollower_Carbon"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					case 2:
						panelBarObj.SetActive(false);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_RecruitFollower_Awareness"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					case 3:
						panelBarObj.SetActive(false);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_RecruitFollower_CCS"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					case 4:
						panelBarObj.SetActive(false);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_RecruitFollower_Special"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					case 5:
						panelBarObj.SetActive(false);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_HelpFollower"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					case 6:
						panelBarObj.SetActive(false);
						panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_Leo_ActionMode_BlockFollower"), WorldManager.Instance.PM_LeoCurrentActionInterval.ToString());
						break;
					default:
						break;
				}

			}
			else
			{
				panelText.text = string.Format(LocalizationManager.Instance.GetText("LOC_UI_LeoPanel_Prepare"), WorldManager.Instance.PM_LeoCurrentDisappearWait.ToString());
				panelBarObj.SetActive(false);
			}
		}
	}

}
