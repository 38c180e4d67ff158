/*
 * A screen-space marker that follows one block on the globe. Initialize fills the landscape icon
 * and label from WorldManager's tables and deactivates the marker. SetBelongBlock gives it the
 * block to follow, and each Update then moves and fades it and toggles its elements by zoom.
 * ShowDisasterIcon swaps the landscape icon for a disaster sprite and forces the marker active,
 * saving the previous active state so HideDisasterIcon can restore it.
 */
using Assets.Script.Cameras;
using Assets.Script.UI;
using Assets.Script.Data;
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.GamePlay.Visual
{
    public class BlockIndicator : MonoBehaviour
    {
        [SerializeField]
        private Image image;
        [SerializeField]
        private Text text;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private RectTransform rect;
        [SerializeField]
        private Image disasterImage;

        private GameObject _belongBlock;

        /// <summary>
        /// Saved by ShowDisasterIcon and restored by HideDisasterIcon. Two Show calls without a
        /// Hide between them save true the second time, because the first call already activated
        /// the object.
        /// </summary>
        private bool _activeCache;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            _UpdatePosition();
            _UpdateVisibility();
        }

        /// <summary>
        /// Gives the canvas its camera and looks up the sprite and text for the landscape type. A
        /// missing sprite leaves the image fully transparent, and a missing text leaves the label
        /// empty. The marker always ends inactive, with its disaster icon off.
        /// </summary>
        public void Initialize(ELandscapeType type)
        {
            GetComponent<Canvas>().worldCamera = CameraControl.Instance.earthUICamera;
            if (WorldManager.Instance.LandscapeSpriteSetting.ContainsKey(type))
            {
                image.sprite = WorldManager.Instance.LandscapeSpriteSetting[type];
                image.color = new Color(1, 1, 1, 1);
            }
            else
            {
                image.sprite = null;
                image.color = new Color(1, 1, 1, 0);
            }
            if (WorldManager.Instance.LandscapeTextSetting.ContainsKey(type))
            {
                text.text = WorldManager.Instance.LandscapeTextSetting[type];
            }
            else
            {
                text.text = string.Empty;
            }
            disasterImage.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 设置指示器所属的block
        /// </summary>
        public void SetBelongBlock(GameObject obj)
        {
            _belongBlock = obj;
        }

        /// <summary>
        /// 设置灾害图标
        /// </summary>
        public void ShowDisasterIcon(Sprite sprite)
        {
            disasterImage.sprite = sprite;
            disasterImage.gameObject.SetActive(true);
            image.gameObject.SetActive(false);
            _activeCache = gameObject.activeSelf;
            gameObject.SetActive(true);
            // This only hides the disaster sprite at once when zoomed out past the threshold.
            // _UpdateVisibility re-applies the same rule every frame.
            if (CameraControl.Instance.targetCamera.fieldOfView > DisasterManager.Instance.FOV_ShowKeyblockIcon)
            {
                disasterImage.enabled = false;
            }
        }

        /// <summary>
        /// 恢复原本的显示
        /// </summary>
        public void HideDisasterIcon()
        {
            disasterImage.gameObject.SetActive(false);
            image.gameObject.SetActive(true);
            gameObject.SetActive(_activeCache);
        }

        /// <summary>
        /// Returns false without changing alpha when no start region is chosen or no block is set,
        /// so the last alpha stays. Otherwise it hides blocks past the rim or off screen and places
        /// the rest.
        /// </summary>
        private bool _UpdatePosition()
        {
            if (!WorldManager.Instance.StartRegionChoosed)
            {   // 没有选择初始区域的时候不渲染指示器
                return false;
            }

            if (_belongBlock == null)
            {
                return false;
            }

            Vector2 screenPos = CameraControl.Instance.targetCamera.WorldToScreenPoint(_belongBlock.transform.position);

            Vector3 dir = _belongBlock.transform.position - CameraControl.Instance.EarthCenterPosition;
            Vector3 ray = CameraControl.Instance.cameraContainer.transform.position - CameraControl.Instance.EarthCenterPosition;
            float angle = Vector3.Angle(ray, dir);
            // The threshold falls linearly with field of view: 82 degrees at MinSize and 67 at
            // MaxSize. Halfway between, it is 82 - 0.5 × 15 = 74.5.
            float angleThreshold = 82f - (CameraControl.Instance.targetCamera.fieldOfView -
                CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * 15f;// 82 ~ 67
            float invisibilityMargin = 10f;
            // The angle is measured at the globe centre, between the camera container and the
            // block. The screen test allows 40 pixels past either side and 60 below, and has no
            // top limit.
            if (angle > angleThreshold || screenPos.x > Screen.width + 40 || screenPos.x < -40 || screenPos.y < -60)
            {   // 有一定的余量，防止突然消失或出现
                canvasGroup.alpha = 0;
                return false;
            }
            else
            {
                if (angle > angleThreshold - invisibilityMargin)
                {   // 淡入淡出
                    // Fades linearly across the last 10 degrees. With a threshold of 74.5 and an
                    // angle of 69.5, alpha is 5 / 10 = 0.5.
                    canvasGroup.alpha = (angleThreshold - angle) / invisibilityMargin;
                }
                else
                {
                    canvasGroup.alpha = 1;
                }
            }

            Vector3 viewPos = CameraControl.Instance.targetCamera.WorldToViewportPoint(_belongBlock.transform.position);
            float x = GetComponent<RectTransform>().rect.width;
            float y = GetComponent<RectTransform>().rect.height;
            // Maps viewport coordinates (0..1) to offsets around zero, scaled by this object's own
            // rect. Viewport x 0.75 on a 1920-wide rect gives 0.25 × 1920 = 480.
            rect.anchoredPosition = new Vector3((viewPos.x - 0.5f) * x, (viewPos.y - 0.5f) * y, 0);

            return true;
        }

        /// <summary>
        /// Only the enabled flags change, not the GameObjects, so the active state handled by
        /// Show/HideDisasterIcon is left alone. A field of view at or below the threshold
        /// re-enables all three elements.
        /// </summary>
        private void _UpdateVisibility()
        {
            if (CameraControl.Instance.targetCamera.fieldOfView > DisasterManager.Instance.FOV_ShowKeyblockIcon)
            {
                image.enabled = false;
                text.enabled = false;
                disasterImage.enabled = false;
            }
            else
            {
                image.enabled = true;
                text.enabled = true;
                disasterImage.enabled = true;
            }
        }
    }
}
