// Forwards the pointer and drag events its object receives to the actions the game sets.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Script.Utilities
{
	public class InputListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>
		/// Each action is one delegate field: = replaces what another caller set, += adds to it; a
		/// null action drops the event.
		/// </summary>
		public Action<PointerEventData> onPointerClick;
		public Action<PointerEventData> onPointerDown;
		public Action<PointerEventData> onPointerUp;
		public Action<PointerEventData> onBeginDrag;
		public Action<PointerEventData> onDrag;
		public Action<PointerEventData> onEndDrag;

		// The object's listener, added if it has none.
		public static InputListener Get(GameObject go)
		{
			InputListener listener = go.GetComponent<InputListener>();
			// Reusing the object's listener lets several callers share one component instead of
			// each adding its own.
			return listener != null ? listener : go.AddComponent<InputListener>();
		}

		/// <summary>
		/// Unity's EventSystem calls these handlers on the object the pointer hits; a click fires
		/// only when down and up land on the same object.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { onPointerClick?.Invoke(eventData); }
		public void OnPointerDown(PointerEventData eventData) { onPointerDown?.Invoke(eventData); }
		public void OnPointerUp(PointerEventData eventData) { onPointerUp?.Invoke(eventData); }
		public void OnBeginDrag(PointerEventData eventData) { onBeginDrag?.Invoke(eventData); }
		public void OnDrag(PointerEventData eventData) { onDrag?.Invoke(eventData); }
		public void OnEndDrag(PointerEventData eventData) { onEndDrag?.Invoke(eventData); }
	}
}
