/*
 * Drives a precast overlay whose size and transparency follow the camera zoom. OnShowPanel points
 * the canvas at the popup camera and publishes the foreground image's centre as a normalized
 * viewport position in DisasterPrecastEffect.s_ray_viewPos. Update then rescales and refades both
 * images every frame from the target camera's field of view.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Cameras;

namespace Assets.Script.UI
{
    public class Panel_DisasterPrecast : UIPanelBase
    {
        public RectTransform Rect_Background;

        public RectTransform Rect_Foreground;

        public Image Image_Background;

        public Image Image_Foreground;

        /// <summary>
        /// Has no initializer, so it is 0 unless set in the inspector. It is reached at the
        /// smallest field of view.
        /// </summary>
        public float Image_Background_MinAlpha;

        public Vector3 Image_Background_MaxScale =  Vector3.one * 2f;
        
        public float  Image_Background_MaxAlpha  =  0.5f;

        public Vector3 Image_Foreground_MaxScale =  Vector3.one * 2f;

        public float  Image_Foreground_MaxAlpha  =  1f;

        public float  Image_Foreground_MinAlpha  =  0.6f;


        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Disaster_Precast;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.Normal;
        }

        public override void OnShowPanel()
        {
            Canvas canvas = base.GetComponent<Canvas>();
            canvas.worldCamera = CameraControl.Instance.popupCamera;

            //记录坐标转换变换参数
            CanvasScaler scaler = base.GetComponent<CanvasScaler>();
            float width = scaler.referenceResolution.x;
            float height = scaler.referenceResolution.y;

            // Converts the centre-based anchored position to a 0 to 1 range across the reference
            // resolution. For example, x 480 on a 1920-wide reference gives (480 + 960) / 1920 =
            // 0.75.
            float x = (Image_Foreground.rectTransform.anchoredPosition.x + (width / 2)) / width;
            float y = (Image_Foreground.rectTransform.anchoredPosition.y + (height / 2)) / height;

            Vector3 view = new Vector3(x, y, 0);

            DisasterPrecastEffect.s_ray_viewPos = view;
        }

        public override void OnHidePanel()
        {
        }

        private void Update()
        {
            float fMinSize = CameraControl.Instance.MinSize;
            float fMaxSize = CameraControl.Instance.MaxSize;
            float fCurrSize = CameraControl.Instance.targetCamera.fieldOfView;
            // gap is 0 at the widest view and 1 at the narrowest; min 20, max 60 and current 40
            // give 0.5. The Lerp calls clamp it, so a field of view outside the range stays at the
            // ends.
            float gap = (fMaxSize - fCurrSize) / (fMaxSize - fMinSize);

            Rect_Background.localScale = Vector3.Lerp(Vector3.one, Image_Background_MaxScale, gap);
            Rect_Foreground.localScale = Vector3.Lerp(Vector3.one, Image_Foreground_MaxScale, gap);

            float alpha;
           
            // Alpha moves opposite to scale: as gap rises the images grow and their alpha moves
            // from the max toward the min value.
            alpha = Mathf.Lerp(Image_Background_MaxAlpha, Image_Background_MinAlpha, gap);  
            Color color = Image_Background.color;
            color.a = alpha;
            Image_Background.color = color;

            alpha = Mathf.Lerp(Image_Foreground_MaxAlpha, Image_Foreground_MinAlpha, gap);
            color = Image_Foreground.color;
            color.a = alpha;
            Image_Foreground.color = color;
        }

    }
}
