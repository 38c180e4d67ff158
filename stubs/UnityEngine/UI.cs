// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Events: widgets hold their values, events call their listeners, a click or a drag can be delivered through the pointer handlers (a ScrollRect's content follows a drag); no layout or drawing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> m_calls = new List<Delegate>();
		// The calls a prefab sets (persistent listeners): a target's method by name, with its argument; RemoveAllListeners keeps them.
		List<(Object target, string method, string argument)> m_persistent = new List<(Object, string, string)>();

		public void RemoveAllListeners() { m_calls.Clear(); }

		public int GetPersistentEventCount() { return m_persistent.Count; }
		public Object GetPersistentTarget(int index) { return m_persistent[index].target; }
		public string GetPersistentMethodName(int index) { return m_persistent[index].method; }

		// Stand-in only: what a prefab's inspector sets (a method with no parameter, or one whose argument is given as text), and reads.
		public void AddPersistentListener(Object target, string methodName, string argument = null) { m_persistent.Add((target, methodName, argument)); }
		public string GetPersistentArgument(int index) { return m_persistent[index].argument; }
		// Stand-in only: the listeners the code added.
		public IReadOnlyList<Delegate> GetListeners() { return m_calls; }

		// The persistent calls run first, as Unity's.
		protected void InvokePersistent()
		{
			foreach ((Object target, string method, string argument) in m_persistent.ToArray())
			{
				System.Reflection.MethodInfo m = EngineLoop.FindMethod(target.GetType(), method, argument == null ? 0 : 1);
				Type type = argument == null ? null : m.GetParameters()[0].ParameterType;
				EngineLoop.Call(m, target, argument == null ? null
					: new[] { type.IsEnum ? Enum.Parse(type, argument, true) : Convert.ChangeType(argument, type, System.Globalization.CultureInfo.InvariantCulture) });
			}
		}

		// For Instantiate: listeners on objects of the copied tree are bound to their copies.
		internal UnityEventBase CloneFor(Dictionary<object, object> map)
		{
			UnityEventBase e = (UnityEventBase)MemberwiseClone();
			// Listeners added by code are copied, and rebound when their target is in the map. In
			// Unity, a copy made by Instantiate starts without them, because only the persistent
			// calls are serialized.
			e.m_calls = m_calls.ConvertAll(d =>
			{
				object target;
				return d.Target != null && !d.Method.IsStatic && map.TryGetValue(d.Target, out target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d;
			});
			e.m_persistent = m_persistent.ConvertAll(c => (map.TryGetValue(c.target, out object target) ? (Object)target : c.target, c.method, c.argument));
			return e;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_calls.Remove(call); }

		public void Invoke()
		{
			InvokePersistent();
			foreach (Delegate d in m_calls.ToArray())
			{
				((UnityAction)d)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }

		/// <summary>
		/// Runs only the listeners added by code and skips the persistent calls, unlike
		/// UnityEvent.Invoke above and Unity, which run those first.
		/// </summary>
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in m_calls.ToArray())
			{
				((UnityAction<T0>)d)(arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}
	}

	public class BaseEventData
	{
		/// <summary>
		/// The event system is dropped and cannot be read back; Unity's BaseEventData keeps it for
		/// currentInputModule and selectedObject.
		/// </summary>
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public float distance;
		public Vector3 worldPosition;
		public Vector2 screenPosition;
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public GameObject pointerPress { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public bool dragging { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	/// <summary>
	/// Only the two drag types, numbered from 0; in Unity these are 13 and 14, after the pointer
	/// and other types.
	/// </summary>
	public enum EventTriggerType
	{
		BeginDrag,
		EndDrag
	}

	// Calls the listeners of its entries for the drag events its object receives (the prefab sets the entries).
	public class EventTrigger : MonoBehaviour, IBeginDragHandler, IEndDragHandler
	{
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID;
			public UnityEvent callback = new UnityEvent();
		}

		public List<Entry> triggers { get; set; } = new List<Entry>();

		public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag); }
		public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag); }

		void Execute(EventTriggerType id)
		{
			foreach (Entry entry in triggers)
			{
				if (entry.eventID == id)
				{
					entry.callback.Invoke();
				}
			}
		}
	}

	// Each frame the input module on the same object processes input, as Unity's.
	public class EventSystem : UIBehaviour
	{
		BaseInputModule m_module;

		public static EventSystem current { get; set; }
		public BaseInputModule currentInputModule { get { return m_module; } }

		protected override void OnEnable()
		{
			if (current == null)
			{
				current = this;
			}
		}

		protected override void OnDisable()
		{
			if (current == this)
			{
				// No other enabled event system takes over until one runs OnEnable again; Unity's
				// current falls back to the next one still enabled.
				current = null;
			}
		}

		protected virtual void Update()
		{
			if (current != this)
			{
				return;
			}
			m_module = null;
			foreach (BaseInputModule m in GetComponents<BaseInputModule>())
			{
				if (m.isActiveAndEnabled)
				{
					m_module = m;
					break;
				}
			}
			m_module?.Process();
		}

		// Nothing is drawn, so no UI is under any position.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}
	}

	public class BaseInputModule : UIBehaviour
	{
		protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

		public virtual void Process()
		{
		}
	}

	public class StandaloneInputModule : BaseInputModule
	{
	}

	public class BaseRaycaster : UIBehaviour
	{
	}

	public class PhysicsRaycaster : BaseRaycaster
	{
	}

	public class Physics2DRaycaster : PhysicsRaycaster
	{
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour, IRectComponent
	{
		public Color color { get; set; } = Color.white;
		public Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public enum HorizontalWrapMode
	{
		Wrap,
		Overflow
	}

	public enum VerticalWrapMode
	{
		Truncate,
		Overflow
	}

	public class Text : MaskableGraphic
	{
		public Text()
		{
			color = new Color(0.196f, 0.196f, 0.196f, 1f);
		}

		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }

		// No font metrics: half the font size per character.
		public float preferredWidth { get { return (text ?? "").Length * fontSize * 0.5f; } }
	}

	public class Selectable : UIBehaviour, IRectComponent
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		// A click calls the listeners when the button is active and interactable.
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// The pointer button and parent CanvasGroups are not considered, unlike Unity, which
			// clicks only on the left button and only while IsInteractable holds.
			if (isActiveAndEnabled && interactable)
			{
				m_OnClick.Invoke();
			}
		}
	}

	public class ScrollRect : UIBehaviour, IRectComponent, IBeginDragHandler, IDragHandler
	{
		Vector2 m_pointerStart;
		Vector2 m_contentStart;

		public RectTransform content { get; set; }
		public bool inertia { get; set; } = true;

		RectTransform viewRect { get { return (RectTransform)transform; } }

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			m_pointerStart = LocalPointer(eventData);
			m_contentStart = content.anchoredPosition;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			Vector2 position = m_contentStart + LocalPointer(eventData) - m_pointerStart;
			Rect view = viewRect.rect, rect = content.rect;
			// The content stops at the view's edges at once, as with Unity's Clamped movement
			// type. Unity's default Elastic type lets it overshoot and spring back.
			content.anchoredPosition = new Vector2(Mathf.Clamp(position.x, view.xMax - rect.xMax, view.xMin - rect.xMin),
				Mathf.Clamp(position.y, view.yMax - rect.yMax, view.yMin - rect.yMin));
		}

		// The pointer in the view's plane, in its local units.
		Vector2 LocalPointer(PointerEventData eventData)
		{
			Vector3 world;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out world);
			return viewRect.InverseTransformPoint(world);
		}
	}

	public class CanvasScaler : UIBehaviour, IRectComponent
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	public abstract class LayoutGroup : UIBehaviour, IRectComponent
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
	}

	public class Shadow : BaseMeshEffect
	{
	}
}

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}
}
