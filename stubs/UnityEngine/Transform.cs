// Stand-in for UnityEngine's Transform and RectTransform: a real parent/child tree with local and world position, rotation and scale (no layout).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while ((object)t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value.Normalized(); } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return (object)m_parent == null ? m : m_parent.localToWorldMatrix * m;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4(m_localPosition); }
			set { m_localPosition = (object)m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = ((object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value).Normalized(); }
		}

		public Vector3 lossyScale { get { return (object)m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = FromTo(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = FromTo(Vector3.up, value); } }

		static Quaternion FromTo(Vector3 from, Vector3 to)
		{
			Vector3 axis = Vector3.Cross(from, to);
			if (axis.sqrMagnitude < 1E-10f)
			{
				axis = Vector3.Cross(from, Math.Abs(from.x) < 0.9f ? Vector3.right : Vector3.up);
			}
			return Quaternion.AngleAxis(Vector3.Angle(from, to), axis);
		}

		public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }
		public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }
		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1E-10f)
			{
				rotation = Quaternion.LookRotation(d, worldUp);
			}
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				localRotation = m_localRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			rotation = relativeTo == Space.Self ? rotation * q : q * rotation;
		}

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, m_parent))
			{
				return;
			}
			if ((object)parent != null && parent.IsChildOf(this))
			{
				Debug.LogError("Cannot make '" + name + "' a child of its own descendant '" + parent.name + "'.");
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = m_go.activeInHierarchy;
			m_parent?.m_children.RemoveAll(x => ReferenceEquals(x, this));
			m_parent = parent;
			parent?.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = (object)parent == null ? Vector3.one : parent.lossyScale;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool isActive = m_go.activeInHierarchy;
			if (isActive && !wasActive)
			{
				EngineLoop.Activate(m_go);
			}
			else if (wasActive && !isActive)
			{
				EngineLoop.Deactivate(m_go);
			}
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		/// <summary>
		/// An index outside 0 to childCount - 1 throws the list's ArgumentOutOfRangeException here,
		/// while Unity throws a UnityException for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_children[index]; }

		// A child by name, or a path of child names "a/b"; inactive children too.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				t = t.m_children.Find(c => c.m_go.m_name == part);
				if ((object)t == null)
				{
					return null;
				}
			}
			return t;
		}

		public Transform FindChild(string n) { return Find(n); }

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; (object)t != null; t = t.m_parent)
			{
				if (ReferenceEquals(t, parent))
				{
					return true;
				}
			}
			return false;
		}

		List<Transform> Siblings { get { return (object)m_parent != null ? m_parent.m_children : null; } }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetSiblingIndex(int index)
		{
			List<Transform> s = Siblings;
			if (s == null)
			{
				// A root transform has no sibling list in this stub, so its order stays as it is.
				// Unity instead moves a root object within the scene's list of roots.
				return;
			}
			s.RemoveAll(x => ReferenceEquals(x, this));
			s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
		}

		/// <summary>
		/// This enumerates a copy of the children, so reparenting children inside a foreach skips
		/// none. Unity's enumerator reads the live children by index, so it can skip some.
		/// </summary>
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
	}

	public sealed class RectTransform : Transform
	{
		Vector2 m_sizeDelta = new Vector2(100f, 100f);
		Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform()
		{
		}

		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
		public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

		// No layout here: the anchored position is the local position's x and y.
		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_localPosition.x, m_localPosition.y); }
			set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
		}

		// Anchored at the parent's middle: the size is sizeDelta.
		public Rect rect
		{
			get { return new Rect(-m_pivot.x * m_sizeDelta.x, -m_pivot.y * m_sizeDelta.y, m_sizeDelta.x, m_sizeDelta.y); }
		}

		internal void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			Matrix4x4 m = localToWorldMatrix;
			corners[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
			corners[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f));
			corners[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
			corners[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f));
		}
	}

	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3 p;
			return ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out p) && rect.rect.Contains(rect.InverseTransformPoint(p));
		}

		// Screen-space overlay when no camera: world units are pixels.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = screenPoint;
			// With no camera this stub returns the screen point at z 0 and counts it a hit. Unity
			// instead casts a forward ray from the screen point and returns where it meets the
			// rectangle's plane, or false if it misses.
			if (cam == null)
			{
				return true;
			}
			Ray ray = cam.ScreenPointToRay(screenPoint);
			Vector3 n = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(ray.direction, n);
			if (Math.Abs(denom) < 1E-06f)
			{
				return false;
			}
			float t = Vector3.Dot(rect.position - ray.origin, n) / denom;
			worldPoint = ray.GetPoint(t);
			return t >= 0f;
		}

		public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
		{
			RectTransform[] rects = child.GetComponentsInChildren<RectTransform>(false);
			if (rects.Length == 0)
			{
				return new Bounds(Vector3.zero, Vector3.zero);
			}
			Matrix4x4 toRoot = root.worldToLocalMatrix;
			Vector3[] corners = new Vector3[4];
			bool first = true;
			Bounds b = new Bounds();
			foreach (RectTransform r in rects)
			{
				r.GetWorldCorners(corners);
				foreach (Vector3 c in corners)
				{
					Vector3 p = toRoot.MultiplyPoint3x4(c);
					if (first)
					{
						b = new Bounds(p, Vector3.zero);
						first = false;
					}
					else
					{
						b.Encapsulate(p);
					}
				}
			}
			return b;
		}
	}
}
