// The billboard icon of a harbor: follows its harbor on the globe and is shown (needToShow) while the harbor faces the camera; holds the harbor's CO2 bubble.
using Assets.Script.Cameras;
using UnityEngine;

namespace Assets.Script.UI
{
	public class HarborIcon : MonoBehaviour
	{
		public int id;
		public bool needToShow;
		// the icon; the harbor's CO2 bubble is put under it
		public GameObject icon;
		public float ZOffset = 0.1f;

		private GameObject _harborObj;

		public void Initialize(int harborId, GameObject harborObj)
		{
			id = harborId;
			_harborObj = harborObj;
			gameObject.name = "Harbor_" + harborId + "_Icon";
			needToShow = false;
		}

		// as a city icon: hidden behind the globe or off screen, else placed over the harbor and sized with the zoom
		public void UpdateHarborIcon()
		{
			CameraControl cam = CameraControl.Instance;
			Vector3 harborPos = _harborObj.transform.position;
			float zoom = (cam.targetCamera.fieldOfView - cam.MinSize) / (cam.MaxSize - cam.MinSize);
			float viewAngle = 82f - zoom * 15f;
			Vector2 screenPos = cam.targetCamera.WorldToScreenPoint(harborPos - (cam.EarthCenterPosition - harborPos).normalized * ZOffset);
			needToShow = Vector3.Angle(cam.vectorEarthToCamera, harborPos - cam.EarthCenterPosition) <= viewAngle
				&& screenPos.x <= Screen.width + 40 && screenPos.x >= -40 && screenPos.y >= -60;
			if (!needToShow)
			{
				return;
			}
			Vector3 worldPos;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent.GetComponent<RectTransform>(), screenPos, UIManager.Instance.UICamera, out worldPos);
			transform.position = worldPos;
			float sizeRatio = 1f - zoom / 2f;
			transform.localScale = new Vector3(sizeRatio, sizeRatio, 1f);
		}
	}
}
