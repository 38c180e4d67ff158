using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using Assets.Script.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
	/// <summary>
	/// Plays Unity's part for the game's scripts: registers the scene builders, loads the first scene,
	/// runs the frames and delivers the player's typed commands (click, drag, key, wait, frames, pause, resume, show, quit).
	/// </summary>
	public class HostGame
	{
		public const string FirstScene = "LoadingScene";
		public const float BootSeconds = 6f;
		/// <summary>Where the host points the data update check: this machine.</summary>
		public const string UpdateAddress = "http://127.0.0.1:47811/live/android";

		readonly TextWriter m_out;
		bool m_quit;

		public HostGame(TextWriter output = null)
		{
			m_out = output ?? Console.Out;
		}

		public bool HasQuit { get { return m_quit; } }

		/// <summary>Starts the game as Unity would: the first scene, then the frames of the start sequence (or the first seconds of it).</summary>
		public void Start(float bootSeconds = BootSeconds)
		{
			EngineLoop.Reset();
			ResetStatics();
			if (Environment.GetEnvironmentVariable("CW_UPDATE_ADDRESS") == null)
			{
				Environment.SetEnvironmentVariable("CW_UPDATE_ADDRESS", UpdateAddress);
			}
			Scenes.Register();
			Application.quitting += () => m_quit = true;
			UnityEngine.SceneManagement.SceneManager.LoadScene(FirstScene);
			EngineLoop.Step();
			EngineLoop.RunSeconds(bootSeconds);
		}

		/// <summary>
		/// A new process starts with fresh statics: the game's (singletons, managers' Instance, static settings)
		/// and the outside stand-ins' are set back to what their initializers give.
		/// </summary>
		static void ResetStatics()
		{
			Assembly game = typeof(UIPanelBase).Assembly, stubs = typeof(Object).Assembly;
			Func<Type, bool> fresh = t => !t.ContainsGenericParameters && (t.Assembly == game
				|| t.Assembly == stubs && !(t.Namespace ?? "").StartsWith("UnityEngine") || (t.Namespace ?? "").StartsWith("UnityEngine.Purchasing"));
			HashSet<Type> done = new HashSet<Type>();
			foreach (Type type in game.GetTypes().Concat(stubs.GetTypes()))
			{
				for (Type t = type; t != null && fresh(t); t = t.BaseType)
				{
					if (!done.Add(t))
					{
						continue;
					}
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsLiteral && !f.IsInitOnly)
						{
							f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
						}
					}
					if (t.TypeInitializer != null)
					{
						// Reflection's Invoke of a type initializer only makes sure it has run once: call its body again.
						DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
						ILGenerator il = rerun.GetILGenerator();
						il.Emit(OpCodes.Call, t.TypeInitializer);
						il.Emit(OpCodes.Ret);
						rerun.Invoke(null, null);
					}
				}
			}
		}

		/// <summary>Runs one typed command; false once the game has quit.</summary>
		public bool Execute(string line)
		{
			string[] words = Split(line);
			if (words.Length == 0)
			{
				return !m_quit;
			}
			switch (words[0].ToLowerInvariant())
			{
				case "click":
					if (words.Length < 3)
					{
						m_out.WriteLine("usage: click <Component>[@<object>] <method> [args]");
						break;
					}
					Click(words[1], words[2], words.Skip(3).ToArray());
					EngineLoop.Step();
					break;
				case "wait":
					EngineLoop.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "frames":
					EngineLoop.RunFrames(int.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				case "pause":
				case "resume":
					// The player leaves the application (home button) or comes back to it.
					EngineLoop.ApplicationPause(words[0].ToLowerInvariant() == "pause");
					EngineLoop.Step();
					break;
				case "drag":
					if (words.Length < 4)
					{
						m_out.WriteLine("usage: drag <object> <dx> <dy>");
						break;
					}
					Drag(words[1], new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)));
					break;
				case "key":
					// A key press (Escape: Android's back key), seen by Input.GetKeyDown in the next frame.
					Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
					EngineLoop.Step();
					break;
				case "show":
					m_out.Write(Show());
					break;
				case "quit":
					m_quit = true;
					break;
				default:
					m_out.WriteLine("unknown command: " + words[0]);
					break;
			}
			return !m_quit;
		}

		/// <summary>Calls a public handler on the active component of that type, as a Button's persistent listener does.</summary>
		public object Click(string target, string method, params string[] args)
		{
			string typeName = target, objectName = null;
			int at = target.IndexOf('@');
			if (at >= 0)
			{
				typeName = target.Substring(0, at);
				objectName = target.Substring(at + 1);
			}
			Component component = FindComponent(typeName, objectName);
			// A tap on an object without that handler (a block of the Earth) goes to its nearest parent with it, as the event system passes it up.
			GameObject tapped = component != null ? component.gameObject : objectName != null ? GameObject.Find(objectName) : null;
			for (Transform t = component == null && tapped != null ? tapped.transform : null; t != null && component == null; t = t.parent)
			{
				component = t.GetComponent(typeName);
			}
			if (component == null)
			{
				m_out.WriteLine("no active " + target);
				return null;
			}
			// A pointer handler (Button.OnPointerClick, an InputListener's) gets the event data of a tap on its object, as the event system gives it.
			Func<ParameterInfo, bool> pointer = p => typeof(BaseEventData).IsAssignableFrom(p.ParameterType);
			MethodInfo handler = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.Name == method && m.GetParameters().Count(p => !pointer(p)) == args.Length)
				.OrderBy(m => m.GetParameters().Any(p => p.ParameterType == typeof(string)) ? 1 : 0)
				.FirstOrDefault();
			if (handler == null)
			{
				m_out.WriteLine("no handler " + typeName + "." + method + " taking " + args.Length + " argument(s)");
				return null;
			}
			ParameterInfo[] parameters = handler.GetParameters();
			object[] values = new object[parameters.Length];
			for (int i = 0, a = 0; i < parameters.Length; i++)
			{
				values[i] = pointer(parameters[i]) ? Tap(tapped) : Convert(args[a++], parameters[i].ParameterType);
			}
			// A handler that buttons carry (their persistent listeners) is reached only through one of them the player can tap.
			Button[] carriers = component.transform.root.GetComponentsInChildren<Button>(true).Where(b => Carries(b, component, handler, null)).ToArray();
			Button[] buttons = component is Button self && method == "OnPointerClick" ? new[] { self } : carriers.Where(b => Carries(b, component, handler, values)).ToArray();
			if (carriers.Length > 0 && buttons.Length == 0)
			{
				m_out.WriteLine("no button for " + typeName + "." + method + " " + string.Join(" ", args));
				return null;
			}
			Button button = buttons.FirstOrDefault(b => Refusal(b) == null);
			if (buttons.Length > 0 && button == null)
			{
				m_out.WriteLine("button " + buttons[0].name + " is " + Refusal(buttons[0]));
				return null;
			}
			try
			{
				if (button != null)
				{
					button.OnPointerClick(Tap(button.gameObject));
					return null;
				}
				return handler.Invoke(component, values);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
				return null;
			}
		}

		// The event data of a tap on that object, as the event system gives it.
		static PointerEventData Tap(GameObject tapped)
		{
			return new PointerEventData(EventSystem.current) { pointerPress = tapped, pointerCurrentRaycast = new RaycastResult { gameObject = tapped }, pointerPressRaycast = new RaycastResult { gameObject = tapped } };
		}

		// Whether the button's listeners call that handler of the component (with these arguments, where given).
		static bool Carries(Button button, Component component, MethodInfo handler, object[] values)
		{
			UnityEngine.Events.UnityEventBase click = button.onClick;
			if (click.GetListeners().Any(d => ReferenceEquals(d.Target, component) && d.Method.Name == handler.Name) && (values == null || values.Length == 0))
			{
				return true;
			}
			for (int i = 0; i < click.GetPersistentEventCount(); i++)
			{
				string argument = click.GetPersistentArgument(i);
				if (click.GetPersistentTarget(i) == component && click.GetPersistentMethodName(i) == handler.Name && (values == null
					|| (argument == null ? values.Length == 0 : values.Length == 1 && Equals(Convert(argument, handler.GetParameters()[0].ParameterType), values[0]))))
				{
					return true;
				}
			}
			return false;
		}

		// The panels with a full-screen background: a tap on what was shown before one of them lands on that background.
		static readonly UIPanelType[] Covering = { UIPanelType.InGame_ResultPopup, UIPanelType.PopUp_MessageBox, UIPanelType.PopUp_MessageBoxBlue, UIPanelType.InGame_Settings };

		// Why the player cannot tap the button (hidden, disabled, covered), or null.
		static string Refusal(Button button)
		{
			if (!button.isActiveAndEnabled)
			{
				return "hidden";
			}
			if (!button.interactable)
			{
				return "disabled";
			}
			for (Transform t = button.transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && (!group.interactable || !group.blocksRaycasts))
				{
					return "disabled";
				}
			}
			UIPanelBase own = button.GetComponentInParent<UIPanelBase>();
			UIPanelBase cover = Object.FindObjectsOfType<UIPanelBase>().FirstOrDefault(p => p != own && p.gameObject.activeInHierarchy && Covering.Contains(p.GetPanelType())
				&& !button.transform.IsChildOf(p.transform) && (own == null || EngineLoop.ShownOrder(p.gameObject) > EngineLoop.ShownOrder(own.gameObject)));
			return cover != null ? "covered by " + cover.GetType().Name : null;
		}

		/// <summary>The active component of that type name (on the object of that name, where given).</summary>
		public static Component FindComponent(string typeName, string objectName = null)
		{
			return Object.FindObjectsOfType<Component>()
				.Where(c => c.GetType().Name == typeName && c.gameObject.activeInHierarchy)
				.Where(c => !(c is Behaviour) || ((Behaviour)c).enabled)
				.FirstOrDefault(c => objectName == null || c.gameObject.name == objectName);
		}

		/// <summary>
		/// What the player sees: the active panels with the texts they display and their disabled buttons, then what is shown outside
		/// the panels; the globe's shown icons and the news list's items by the name `click …@&lt;name&gt;` takes, with their texts.
		/// </summary>
		public static string Show()
		{
			StringBuilder sb = new StringBuilder();
			foreach (UIPanelBase panel in Object.FindObjectsOfType<UIPanelBase>().Where(p => p.gameObject.activeInHierarchy))
			{
				sb.Append('[').Append(panel.GetPanelType()).Append("] ").Append(panel.GetType().Name).AppendLine();
				Describe(sb, panel.transform, "  ");
			}
			StringBuilder outside = new StringBuilder();
			foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.GetComponent<UIPanelBase>() == null))
			{
				Describe(outside, root, "  ");
			}
			if (outside.Length > 0)
			{
				sb.AppendLine("(outside the panels)").Append(outside);
			}
			if (sb.Length == 0)
			{
				sb.AppendLine("(no panel shown)");
			}
			return sb.ToString();
		}

		// The shown texts, then the disabled buttons, under an object in the order of its tree; an icon or a news item under its name; other panels apart.
		static void Describe(StringBuilder sb, Transform root, string indent)
		{
			StringBuilder disabled = new StringBuilder();
			void Walk(Transform t)
			{
				foreach (Component c in t.GetComponents<Component>())
				{
					if (c is Text text && text.enabled && !string.IsNullOrEmpty(text.text))
					{
						sb.Append(indent).Append(t.name).Append(": ").Append(text.text.Replace("\n", " / ")).AppendLine();
					}
					else if (c is Button button && Refusal(button) == "disabled")
					{
						disabled.Append(indent).Append(t.name).AppendLine(": (disabled)");
					}
				}
				for (int i = 0; i < t.childCount; i++)
				{
					Transform child = t.GetChild(i);
					// An icon tells whether it is shown (isVisible); a news item is while it is active.
					MonoBehaviour icon = child.GetComponents<MonoBehaviour>().FirstOrDefault(c => c is NewsListItem || c.GetType().GetProperty("isVisible") != null);
					if (!child.gameObject.activeSelf || child.GetComponent<UIPanelBase>() != null || icon?.GetType().GetProperty("isVisible")?.GetValue(icon) is false)
					{
						continue;
					}
					if (icon == null)
					{
						Walk(child);
						continue;
					}
					sb.Append(indent).Append('@').Append(child.name).AppendLine();
					Describe(sb, child, indent + "  ");
				}
			}
			Walk(root);
			sb.Append(disabled);
		}

		static object Convert(string value, Type type)
		{
			if (type == typeof(string))
			{
				return value;
			}
			if (type.IsEnum)
			{
				return int.TryParse(value, out int n) ? Enum.ToObject(type, n) : Enum.Parse(type, value, true);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				return FindComponent(type.Name, value);
			}
			if (type == typeof(GameObject))
			{
				return GameObject.Find(value);
			}
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Drags from the object as Unity's event system does: the finger goes down on the object's screen point and moves by (dx, dy)
		/// in DragSteps moves, a frame after each; the first move begins the drag, each move drags, and the finger lifts after resting a
		/// frame (end-drag). The events go to the handlers on the object or its nearest parent with an IDragHandler (InputListener, ScrollRect).
		/// </summary>
		void Drag(string objectName, Vector2 by)
		{
			GameObject pressed = GameObject.Find(objectName);
			Transform target = pressed != null ? pressed.transform : null;
			while (target != null && Handlers<IDragHandler>(target.gameObject).Length == 0)
			{
				target = target.parent;
			}
			if (target == null)
			{
				m_out.WriteLine("nothing to drag at " + objectName);
				return;
			}
			// A UI object is seen through its canvas's camera (none on an overlay canvas: its units are pixels), a world object through the scene's.
			Canvas canvas = pressed.GetComponentInParent<Canvas>();
			Camera camera = canvas == null ? Camera.main : canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
			Vector2 start = camera != null ? camera.WorldToScreenPoint(pressed.transform.position) : pressed.transform.position;
			PointerEventData data = new PointerEventData(EventSystem.current) { pressEventCamera = camera };
			for (int i = 1; i <= DragSteps; i++)
			{
				data.position = start + by * ((float)i / DragSteps);
				Input.MovePointer(data.position);
				if (i == 1)
				{
					Send<IBeginDragHandler>(target.gameObject, h => h.OnBeginDrag(data));
				}
				Send<IDragHandler>(target.gameObject, h => h.OnDrag(data));
				EngineLoop.Step();
			}
			EngineLoop.Step();
			Send<IEndDragHandler>(target.gameObject, h => h.OnEndDrag(data));
			EngineLoop.Step();
		}

		const int DragSteps = 4;

		// The object's enabled handlers of that kind.
		static T[] Handlers<T>(GameObject go)
		{
			return go.GetComponents<Component>().OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
		}

		// Calls the object's handlers of that kind; what one throws is logged, as Unity's event system does.
		static void Send<T>(GameObject go, Action<T> call)
		{
			foreach (T handler in Handlers<T>(go))
			{
				try
				{
					call(handler);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			}
		}

		static string[] Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder word = null;
			bool quoted = false;
			foreach (char c in line ?? string.Empty)
			{
				if (c == '"')
				{
					quoted = !quoted;
					word = word ?? new StringBuilder();
				}
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (word != null)
					{
						words.Add(word.ToString());
						word = null;
					}
				}
				else
				{
					(word = word ?? new StringBuilder()).Append(c);
				}
			}
			if (word != null)
			{
				words.Add(word.ToString());
			}
			return words.ToArray();
		}
	}
}
