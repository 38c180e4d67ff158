// The UI panel prefabs the game's UI managers instantiate: the panel component with the children and serialized fields its code looks up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Script.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
	public static partial class PanelPrefabs
	{
		/// <summary>Ability ids of the ability map's icons (region r: r101, r102 product, r201 import/export, r301 rumour awareness, r401 rumour Leo).</summary>
		public static readonly int[] AbilityIds = Enumerable.Range(1, 6).SelectMany(r => new[] { 101, 102, 201, 301, 401 }.Select(n => r * 1000 + n)).ToArray();
		/// <summary>Ability ids of the scenario 2 map (21100 + 100 * (skill type - 11) + n: unlock key block, secondary, common, war).</summary>
		public static readonly int[] Scenario2AbilityIds = { 21101, 21201, 21301, 21302, 21401 };
		/// <summary>Skill map (empower ability) ids, those of empower_ui_table.csv; 71/72/73 are the code's DOOM_CORE/SCALE/GLASS.</summary>
		public static readonly int[] SkillMapIds = { 11, 12, 13, 21, 22, 23, 31, 32, 33, 71, 72, 73 };
		/// <summary>Skill map lines {lineID, iconID_1, iconID_2}, from each skill to those it needs: every skill id lies on one.</summary>
		public static readonly int[][] SkillMapLines = { new[] { 1, 11, 12 }, new[] { 2, 12, 13 }, new[] { 3, 21, 22 }, new[] { 4, 71, 72 }, new[] { 5, 71, 73 },
			new[] { 6, 22, 23 }, new[] { 7, 31, 32 }, new[] { 8, 32, 33 }, new[] { 9, 13, 71 }, new[] { 10, 22, 71 } };
		/// <summary>The tutorial news panel's city per region id (index 0 unused): the region's first city, region * 100 + 1.</summary>
		public static readonly int[] FocusFogCities = { 0, 101, 201, 301, 401, 501, 601 };

		const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<string, Type> s_components = new[] { typeof(GameObject).Assembly, typeof(Button).Assembly, typeof(UIPanelBase).Assembly }
			.Distinct().SelectMany(a => a.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
			.GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

		/// <summary>
		/// The prefab root of a UIPanelBase subclass: an active object named after the class with a RectTransform, a Canvas and
		/// the panel, built inside EngineLoop.Deferred: register it inside the same Deferred (scene builders run in one) so that
		/// no Awake runs on the asset. The templates the panel instantiates sit under an inactive "Samples" child.
		/// </summary>
		public static GameObject Build(Type panelClass)
		{
			GameObject root = null;
			EngineLoop.Deferred(() =>
			{
				root = new GameObject(panelClass.Name, typeof(RectTransform));
				root.AddComponent<Canvas>();
				Apply(root.AddComponent(panelClass));
			});
			return root;
		}

		// Runs the specs of the component's class and of its bases in the game's assembly, base first.
		static void Apply(Component c)
		{
			Stack<Type> chain = new Stack<Type>();
			for (Type t = c.GetType(); t.Assembly == typeof(UIPanelBase).Assembly; t = t.BaseType)
			{
				chain.Push(t);
			}
			foreach (Type t in chain)
			{
				Action<Component> spec;
				if (s_specs.TryGetValue(t, out spec))
				{
					spec(c);
				}
				if (s_buttons.TryGetValue(t, out string[] buttons))
				{
					Wire(c, buttons);
				}
			}
		}

		// The objects at these paths under the component's object, made where missing (with a RectTransform); returns the last.
		// A path is "a/b!/c:Comp,Comp": '!' leaves that object inactive, the listed components are added; "{1-3}" and "{x,y}" expand.
		internal static GameObject C(Component at, params string[] specs)
		{
			GameObject last = null;
			foreach (string spec in specs.SelectMany(Expand))
			{
				last = Node(at.transform, spec);
			}
			return last;
		}

		static GameObject Node(Transform t, string spec)
		{
			string[] parts = spec.Split(':');
			foreach (string step in parts[0].Split('/').Where(s => s.Length > 0))
			{
				string name = step.TrimEnd('!');
				Transform next = t.Find(name);
				if (next == null)
				{
					next = new GameObject(name, typeof(RectTransform)).transform;
					next.SetParent(t, false);
				}
				if (step.EndsWith("!"))
				{
					next.gameObject.SetActive(false);
				}
				t = next;
			}
			foreach (string c in parts.Skip(1).SelectMany(p => p.Split(',')))
			{
				Add(t.gameObject, s_components[c]);
			}
			return t.gameObject;
		}

		static Component Add(GameObject go, Type type)
		{
			Component c = go.GetComponent(type) ?? go.AddComponent(type);
			if (c is Button b && b.image == null)
			{
				b.image = go.GetComponent<Image>() ?? go.AddComponent<Image>();
			}
			return c;
		}

		// Sets a serialized field to the objects at these paths (made as by C): a list or array gets one element per path, a field
		// already holding an object (a placeholder) has it moved there, an asset field (sprites) gets blank assets named after the
		// paths. Returns the last element (a GameObject as its transform).
		static Component Link(Component target, string field, params string[] specs)
		{
			FieldInfo f = Field(target.GetType(), field);
			Type ft = f.FieldType;
			Type et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType ? ft.GetGenericArguments()[0] : ft;
			List<object> items = new List<object>();
			foreach (string spec in specs.SelectMany(Expand))
			{
				if (et != typeof(GameObject) && !typeof(Component).IsAssignableFrom(et))
				{
					items.Add(Resources.Load(spec, et));
					continue;
				}
				Object current = et == ft ? f.GetValue(target) as Object : null;
				GameObject go = current ? Move(target.transform, current as GameObject ?? ((Component)current).gameObject, spec) : Node(target.transform, spec);
				items.Add(et == typeof(GameObject) ? go : (object)(go.GetComponent(et) ?? Add(go, et)));
			}
			object value = items.LastOrDefault();
			if (ft.IsArray)
			{
				Array a = Array.CreateInstance(et, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					a.SetValue(items[i], i);
				}
				value = a;
			}
			else if (et != ft)
			{
				IList list = (IList)Activator.CreateInstance(ft);
				items.ForEach(item => list.Add(item));
				value = list;
			}
			f.SetValue(target, value);
			return items.LastOrDefault() is GameObject g ? g.transform : items.LastOrDefault() as Component;
		}

		static GameObject Move(Transform root, GameObject go, string spec)
		{
			string path = spec.Split(':')[0];
			int slash = path.LastIndexOf('/');
			go.transform.SetParent(Node(root, slash < 0 ? "" : path.Substring(0, slash)).transform, false);
			go.name = path.Substring(slash + 1).TrimEnd('!');
			return Node(root, spec);
		}

		// Destroys the placeholder a field holds, so that Link makes a new object of another class there.
		static void Renew(Component target, string field)
		{
			Object current = Field(target.GetType(), field).GetValue(target) as Object;
			Object.DestroyImmediate(current as GameObject ?? ((Component)current).gameObject);
		}

		static FieldInfo Field(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, kFields);
				if (f != null)
				{
					return f;
				}
			}
			throw new MissingFieldException(name);
		}

		static IEnumerable<string> Expand(string s)
		{
			int open = s.IndexOf('{');
			if (open < 0)
			{
				return new[] { s };
			}
			List<string> alts = new List<string>();
			int depth = 0, start = open + 1, close = open;
			for (; ; close++)
			{
				if (s[close] == '{')
				{
					depth++;
				}
				else if (s[close] == '}' && --depth == 0)
				{
					break;
				}
				else if (s[close] == ',' && depth == 1)
				{
					alts.Add(s.Substring(start, close - start));
					start = close + 1;
				}
			}
			alts.Add(s.Substring(start, close - start));
			string[] range = alts[0].Split('-');
			if (alts.Count == 1 && range.Length == 2 && range.All(r => r.Length > 0 && r.All(char.IsDigit)))
			{
				alts = Enumerable.Range(int.Parse(range[0]), int.Parse(range[1]) - int.Parse(range[0]) + 1).Select(n => n.ToString()).ToList();
			}
			return alts.SelectMany(a => Expand(s.Substring(0, open) + a + s.Substring(close + 1)));
		}
	}
}
