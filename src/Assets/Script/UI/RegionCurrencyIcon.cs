/*
 * Screen-space currency collect icon tied to a region on the globe. ShowCollectButton updates the
 * amount text and shows the container. UpdateRegionIcon projects the region's anchor through
 * CameraControl's camera to place, scale and fade the icon, hiding it when the region faces away
 * or is off screen. A click adds the amount to DarkForceManager, hides the button and runs a
 * coroutine that spawns pooled coin effects at the region's link point. While that burst is
 * counting down, ShowCollectButton does not show the button again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Data;
using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Utilities;


namespace Assets.Script.UI
{
    public class RegionCurrencyIcon : MonoBehaviour
	{
        [HideInInspector]
        public int id;
		[HideInInspector]
		public Transform parentTransform;
		[HideInInspector]
		public Region region;

        [HideInInspector]
        public float ZOffset;

        //==========================================
        /* components */
        public GameObject container;
        public Text currencyText;

        /* private members */
        private bool _showCollectButton;
        private float dfpPoints;
        /// <summary>
        /// Countdown for the coin burst; a nonzero value keeps ShowCollectButton from showing the
        /// button.
        /// </summary>
        private int vfxPoints;//vfx points

        public void UpdateRegionIcon()
		{
			UpdateIcon();
		}

		public void Initialize()
		{
            container.gameObject.SetActive(false);
            _showCollectButton = false;
            vfxPoints = 0;
		}

        public void ShowCollectButton(float total)
        {
            // Text is rewritten only when the amount changes.
            if (dfpPoints != total)
            {
                currencyText.text = total.ToString();
                dfpPoints = total;
            }
            if (!_showCollectButton && !_showCollectButton && vfxPoints == 0)
            {
                _showCollectButton = true;
                container.SetActive(true);
            }
        }

        public void HideCollectButton()
        {
            if (_showCollectButton)
            {
                _showCollectButton = false;
                container.SetActive(false);
            }
        }

        //When collect button is clicked...
        public void OnClickCollectButton()
        {
            /* return to avoid double-click problem */
            if (container.GetComponent<CanvasGroup>().alpha == 0)
            {
                return;
            }
            
            DarkForceManager.Instance.IncreaseDFP(dfpPoints);
            // The burst count is rounded, capped at 60, made even and raised to at least 6; e.g.
            // 37.4 gives 36, 200 gives 60 and 3 gives 2, then 6.
            vfxPoints = Mathf.RoundToInt(dfpPoints);

            if (vfxPoints > 60)
            {
                vfxPoints = 60;
            }

            if (vfxPoints % 2 != 0)
            {
                vfxPoints -= 1;
            }
            
            /* allow at least 6 points of VFX to be generated */
            if (vfxPoints < 6)
            {
                vfxPoints = 6;
            }

            // Restarts a running burst with the new count.
            StopCoroutine("_PlayVFX");
            StartCoroutine("_PlayVFX");

            HideCollectButton();
        }

        //play VFX effect
        //- functions : play a VFX for every six points generated
        private IEnumerator _PlayVFX()
        {
            // Counting down by 2 from an even number passes every even value, and an effect spawns
            // on each multiple of 6; 36 spawns 6 effects over 18 frames, 8 spawns 1.
            while (vfxPoints > 0)
            {
                //play VFX per 6 points
                if (vfxPoints % 6 == 0)
                {
                    GameObject coinCollectVFX = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_NORMAL);
                    coinCollectVFX.transform.position = region.linkPointObject.transform.position;
                }
                
                vfxPoints -= 2;
                yield return null;
            }
            //reset Vfx Points
            vfxPoints = 0;

        }


        private void UpdateCollectText()
        {
            
        }

        private void UpdateIcon()
        {
            //show nothing
            if (!_showCollectButton)
            {
                return;
            }
            //position
            if(!_RealizeIconPosition())
            {
                return;
            }

            _RealizeIconSize();

            _RealizeBackImage();
        }

        private void _RealizeBackImage()
        {
        }

        private void _RealizeIconSize()
        {
            
            // With t = (fov - MinSize) / (MaxSize - MinSize), scale is 1.6 - t/2, so 1.6 at
            // MinSize and 1.1 at MaxSize.
            float size = -(CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) / 2 + 1.6f;
           
            transform.localScale = new Vector3(size, size, 1); 
        }

        private bool _RealizeIconPosition()
        {
            /* icon's current position */
            Vector3 panelWorldPosition = parentTransform.position - (CameraControl.Instance.EarthCenterPosition - parentTransform.position).normalized * ZOffset;
            Vector2 panelScreenPosition = CameraControl.Instance.targetCamera.WorldToScreenPoint(panelWorldPosition);

            /* calculate angle difference */
            Vector3 facingVetor = parentTransform.position - CameraControl.Instance.EarthCenterPosition;
            Vector3 cameraToEarthCenterVector = (CameraControl.Instance.cameraContainer.transform.position - CameraControl.Instance.EarthCenterPosition);
            // Angle between the camera's and the region's directions from the earth centre; 0 when
            // the region faces the camera.
            float angleDifference = Vector3.Angle(cameraToEarthCenterVector, facingVetor);

            /* define if outside panel */
            float limitAngle = 82 - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * 15;
            float faidOutRange = 10;

            //if rotate too much
            if ((angleDifference > limitAngle) || (panelScreenPosition.x > Screen.width + 40) || (panelScreenPosition.x < -40) || (panelScreenPosition.y < -60))
            {
                container.GetComponent<CanvasGroup>().blocksRaycasts = false;
                container.GetComponent<CanvasGroup>().alpha = 0;

                return false;
            }

            container.GetComponent<CanvasGroup>().blocksRaycasts = true;

            /* fadout */
            if (angleDifference > (limitAngle - faidOutRange))
            {

                container.GetComponent<CanvasGroup>().alpha = (limitAngle - angleDifference) / faidOutRange;
            }
            else
            {
                container.GetComponent<CanvasGroup>().alpha = 1;
            }
            
            //update collect button position
            Vector3 worldPoint = new Vector3();
            // Converts the screen point to a world point on the parent RectTransform's plane
            // through the UI camera.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), panelScreenPosition, UIManager.Instance.UICamera, out worldPoint);

            transform.position = worldPoint;
            return true;
        }


        /* Destroy this Icon component */
		public void OnDestroyIcon()
		{
		}
	}
}
