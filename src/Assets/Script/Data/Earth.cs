/*
 * Forwards pointer down, up and click events from Unity's event system to the subscribers of its
 * three events. The drag interfaces are implemented with empty bodies.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Assets.Script.Utilities;

namespace Assets.Script.Data
{
	public class Earth : MonoBehaviour
		, IPointerDownHandler
		, IPointerUpHandler
		, IPointerClickHandler
		, IBeginDragHandler
		, IDragHandler
		, IEndDragHandler
	{
		public event Callback<PointerEventData> onPointerDown;
		public event Callback<PointerEventData> onPointerUp;
		public event Callback<PointerEventData> onPointerClick;

		public void OnPointerDown(PointerEventData eventData)
		{
			if (this.onPointerDown != null)
			{
				this.onPointerDown(eventData);
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (this.onPointerUp != null)
			{
				this.onPointerUp(eventData);
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			// A click that ends a drag is dropped, so dragging the earth is not also treated as a
			// click.
			if (eventData.dragging)
			{
				return;
			}
			if (this.onPointerClick != null)
			{
				this.onPointerClick(eventData);
			}
		}

		/// <summary>
		/// The handlers are empty, but implementing the drag interfaces lets drags start on this
		/// object, which is what sets eventData.dragging.
		/// </summary>
		public void OnBeginDrag(PointerEventData eventData)
		{
		}

		public void OnEndDrag(PointerEventData eventData)
		{
		}

		public void OnDrag(PointerEventData eventData)
		{
		}
	}
}
