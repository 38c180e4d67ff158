// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, attributes): no renderer, runs the scripts' lifecycle through EngineLoop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;

		[NonSerialized] internal int m_id = ++s_nextId;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] internal string m_name = "";

		public string name
		{
			get { return this is Component c && (object)c.m_go != null ? c.m_go.m_name : m_name; }
			set
			{
				if (this is Component c && (object)c.m_go != null)
				{
					c.m_go.m_name = value;
				}
				else
				{
					m_name = value;
				}
			}
		}

		public int GetInstanceID() { return m_id; }

		// A component made with new has no game object and, as in Unity, compares equal to null.
		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed || o is Component c && (object)c.m_go == null; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { EngineLoop.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go)
			{
				// This stub keeps the root of the target's hierarchy across loads, so passing a
				// child keeps its whole tree. Unity only accepts root objects or components on
				// them, and for a child it warns and keeps nothing.
				go.transform.root.gameObject.m_dontDestroy = true;
			}
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)EngineLoop.Clone(original, null, false, default(Vector3), default(Quaternion)); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)EngineLoop.Clone(original, parent, false, default(Vector3), default(Quaternion)); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)EngineLoop.Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)EngineLoop.Clone(original, parent, true, position, rotation); }
		public static Object Instantiate(Object original) { return EngineLoop.Clone(original, null, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Transform parent) { return EngineLoop.Clone(original, parent, false, default(Vector3), default(Quaternion)); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			// This stub returns the first match in creation order, while Unity makes no promise
			// about which matching object it gives.
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

		// Objects in active GameObjects, in creation order.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in EngineLoop.s_objects)
			{
				if (go.m_destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					list.Add(go);
				}
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c))
					{
						list.Add(c);
					}
				}
			}
			return list.ToArray();
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal bool m_dontDestroy;
		[NonSerialized] internal bool m_asset;
		[NonSerialized] internal Transform m_transform;
		// When it was made or last set active (EngineLoop.ShownOrder).
		[NonSerialized] internal long m_shownAt = ++EngineLoop.s_shown;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			m_name = name;
			EngineLoop.Attach(this, new Transform());
			EngineLoop.s_objects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool rect)
		{
			m_name = name;
			EngineLoop.Attach(this, rect ? new RectTransform() : new Transform());
			EngineLoop.s_objects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// This stub takes any string as a tag, and CompareTag and FindGameObjectsWithTag just
		/// compare strings. Unity reports an error for a tag that is not defined in its tag
		/// manager.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		/// <summary>
		/// This stub stores any integer, unlike Unity, which only accepts layers 0 to 31 and logs
		/// an error for others.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; (object)t != null; t = t.m_parent)
				{
					if (!t.m_go.m_activeSelf || t.m_go.m_asset)
					{
						return false;
					}
				}
				return !m_destroyed;
			}
		}

		public bool CompareTag(string tag) { return m_tag == tag; }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed)
			{
				return;
			}
			if (value)
			{
				m_activeSelf = true;
				m_shownAt = ++EngineLoop.s_shown;
				if (activeInHierarchy)
				{
					EngineLoop.Activate(this);
				}
			}
			else
			{
				bool was = activeInHierarchy;
				m_activeSelf = false;
				if (was)
				{
					EngineLoop.Deactivate(this);
				}
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return EngineLoop.AddComponent(this, componentType); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				if (c.GetType().Name == type)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() { return Collect<T>(false, false, true); }
		public Component[] GetComponents(Type type) { return Array.FindAll(GetComponents<Component>(), type.IsInstanceOfType); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = Collect<T>(true, includeInactive, false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return Collect<T>(true, false, true); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive, true); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; (object)t != null; t = t.m_parent)
			{
				if (t.m_go.activeInHierarchy)
				{
					T c = t.m_go.GetComponent<T>();
					if (c != null)
					{
						return c;
					}
				}
			}
			return default(T);
		}

		internal T[] Collect<T>(bool children, bool includeInactive, bool all)
		{
			List<T> list = new List<T>();
			Walk(this, children, includeInactive, all, list);
			return list.ToArray();
		}

		static void Walk<T>(GameObject go, bool children, bool includeInactive, bool all, List<T> list)
		{
			if (children && !includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.m_components)
			{
				if (c is T t && !c.m_destroyed)
				{
					list.Add(t);
					if (!all)
					{
						return;
					}
				}
			}
			if (children)
			{
				foreach (Transform child in go.m_transform.m_children.ToArray())
				{
					Walk(child.m_go, true, includeInactive, all, list);
					if (!all && list.Count > 0)
					{
						return;
					}
				}
			}
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineLoop.SendMessage(this, methodName, value, options); }

		// Active objects by name, or by path "a/b" (a leading '/' anchors it at a root).
		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject go in EngineLoop.s_objects)
			{
				if (go.m_destroyed || go.m_name != path[path.Length - 1] || !go.activeInHierarchy)
				{
					continue;
				}
				Transform t = go.m_transform;
				int i = path.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.m_parent;
					if ((object)t == null || t.m_go.m_name != path[i])
					{
						break;
					}
				}
				if (i < 0 && (!name.StartsWith("/") || (object)t.m_parent == null))
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.s_objects.FindAll(go => !go.m_destroyed && go.m_tag == tag && go.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject m_go;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go?.m_transform; } }
		public string tag { get { return m_go.tag; } set { m_go.tag = value; } }

		public bool CompareTag(string tag) { return m_go.CompareTag(tag); }
		public T GetComponent<T>() { return m_go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_go.GetComponent(type); }
		public Component GetComponent(string type) { return m_go.GetComponent(type); }
		public T[] GetComponents<T>() { return m_go.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return m_go.GetComponents(type); }
		public T GetComponentInChildren<T>() { return m_go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_go.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				if (this is MonoBehaviour mb && !m_destroyed)
				{
					EngineLoop.EnabledChanged(mb);
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && (object)m_go != null && m_go.activeInHierarchy; } }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>
		/// Only the constructor runs here, and no Awake or OnEnable is called. Unity's
		/// CreateInstance calls both on the new object.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class TrackedReference
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : PropertyAttribute
	{
		public readonly float height;

		public SpaceAttribute(float height)
		{
			this.height = height;
		}
	}

	public sealed class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}
}
