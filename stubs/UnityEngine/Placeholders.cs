// Stand-in for Unity's deserialization of a component's fields: blank engine objects and assets where a scene or prefab would have set them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	internal static class Placeholders
	{
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		internal static bool IsAsset(Type t)
		{
			return EngineLoop.IsEngineType(t) && typeof(Object).IsAssignableFrom(t) && t != typeof(Object) && !typeof(Component).IsAssignableFrom(t)
				&& t != typeof(GameObject) && t != typeof(AssetBundle) && !typeof(ScriptableObject).IsAssignableFrom(t);
		}

		internal static Object MakeAsset(Type t, string name)
		{
			Object o = (Object)Activator.CreateInstance(t == typeof(Texture) ? typeof(Texture2D) : t, true);
			o.name = name;
			return o;
		}

		// Before Awake: null serialized fields of the game's component get blank engine objects, "", empty arrays and lists.
		internal static void Fill(Component c)
		{
			for (Type t = c.GetType(); t != null && !EngineLoop.IsEngineType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || f.GetValue(c) != null)
					{
						continue;
					}
					object v = Make(c, f.FieldType, f.Name);
					if (v != null)
					{
						f.SetValue(c, v);
					}
				}
			}
		}

		static object Make(Component owner, Type ft, string name)
		{
			if (ft == typeof(string))
			{
				return "";
			}
			if (ft.IsArray && ft.GetArrayRank() == 1)
			{
				return Array.CreateInstance(ft.GetElementType(), 0);
			}
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(ft);
			}
			// This stub leaves the game's plain serializable classes null, while Unity's
			// serializer makes an instance for each such field.
			if (!EngineLoop.IsEngineType(ft))
			{
				return null;
			}
			if (typeof(Events.UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract)
			{
				return Activator.CreateInstance(ft);
			}
			// Unity leaves an unassigned reference to an engine object null. This stub instead
			// gives it a fresh asset, or a new child game object or component under the owner.
			if (IsAsset(ft))
			{
				return MakeAsset(ft, name);
			}
			if (ft == typeof(GameObject))
			{
				return Child(owner, name, false).m_go;
			}
			if (!typeof(Component).IsAssignableFrom(ft))
			{
				return null;
			}
			if (ft == typeof(Graphic) || ft == typeof(MaskableGraphic))
			{
				ft = typeof(Image);
			}
			else if (ft == typeof(Collider))
			{
				ft = typeof(BoxCollider);
			}
			else if (ft == typeof(Renderer))
			{
				ft = typeof(MeshRenderer);
			}
			if (ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || ft == typeof(EventSystems.UIBehaviour))
			{
				return null;
			}
			Transform child = Child(owner, name, typeof(IRectComponent).IsAssignableFrom(ft) || ft == typeof(RectTransform));
			if (typeof(Transform).IsAssignableFrom(ft))
			{
				return child;
			}
			Component comp = child.m_go.AddComponent(ft);
			if (comp is Button button)
			{
				button.image = child.m_go.AddComponent<Image>();
				GameObject text = new GameObject("Text", true);
				text.m_transform.SetParent(child, false);
				text.AddComponent<Text>();
			}
			return comp;
		}

		static Transform Child(Component owner, string name, bool rect)
		{
			GameObject go = new GameObject(name, rect || owner.transform is RectTransform);
			go.m_transform.SetParent(owner.transform, false);
			return go.m_transform;
		}
	}
}
