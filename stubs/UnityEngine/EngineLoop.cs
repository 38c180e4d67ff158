// Stand-in for Unity's player loop (stand-in only: EngineLoop), Time and SceneManager: fixed-step frames that run the scripts' lifecycle, coroutines, destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	// Stand-in only: the host and tests drive frames and scenes through this class.
	public static class EngineLoop
	{
		enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit }

		internal interface IRequest
		{
			Task Task { get; }
			bool Poll();
		}

		const BindingFlags kAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly string[] s_msgNames = Enum.GetNames(typeof(Msg));
		static readonly Dictionary<Type, MethodInfo[]> s_msgCache = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Object> s_pendingDestroys = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> s_timedDestroys = new List<KeyValuePair<Object, double>>();
		static readonly List<Object> s_deferred = new List<Object>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly List<AsyncOperation> s_asyncLoads = new List<AsyncOperation>();
		internal static readonly List<IRequest> s_requests = new List<IRequest>();
		static int s_defer;
		static string s_pendingScene;
		static float s_deltaTime = 1f / 30f;

		internal static double s_time, s_unscaled, s_levelLoad, s_fixedTime;
		internal static int s_frame;
		internal static bool s_inFixed;

		// Seconds of one frame; default 1/30.
		public static float DeltaTime
		{
			get { return s_deltaTime; }
			set { s_deltaTime = value > 0f ? value : throw new ArgumentOutOfRangeException(nameof(value)); }
		}

		internal static long s_shown;

		// The order in which objects were made or last set active: of two panels, the one shown later is drawn over the other.
		public static long ShownOrder(GameObject go) { return go.m_shownAt; }

		// Registers the builder that makes the objects of a scene; SceneManager.LoadScene(name) runs it.
		public static void RegisterScene(string sceneName, Action build) { s_scenes[sceneName] = build; }

		// Runs build with Awake/OnEnable of the components it adds held back until it returns (as a scene's deserialization).
		public static void Deferred(Action build)
		{
			s_defer++;
			try
			{
				build();
			}
			finally
			{
				if (--s_defer == 0)
				{
					Flush();
				}
			}
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Step();
			}
		}

		// Frames until this many seconds have passed.
		public static void RunSeconds(float seconds)
		{
			RunFrames((int)Math.Ceiling(seconds / s_deltaTime - 1e-6));
		}

		// One frame: Start, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys, scene loads.
		public static void Step()
		{
			PollRequests();
			s_frame++;
			s_unscaled += s_deltaTime;
			s_time += s_deltaTime;
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour b = s_behaviours[i];
				if (!b.m_destroyed && b.m_awoken && !b.m_started && b.isActiveAndEnabled)
				{
					b.m_started = true;
					Send(b, Msg.Start);
				}
			}
			const double fixedStep = 0.02;
			// There is no cap on catching up here, so a DeltaTime of 1 runs FixedUpdate 50 times
			// in one frame. Unity limits a frame's advance with Time.maximumDeltaTime, which
			// defaults to about a third of a second, so it would run about 16.
			while (s_fixedTime + fixedStep <= s_time + 1e-9)
			{
				s_fixedTime += fixedStep;
				s_inFixed = true;
				try
				{
					RunMessage(Msg.FixedUpdate);
				}
				finally
				{
					s_inFixed = false;
				}
			}
			RunMessage(Msg.Update);
			RunCoroutines(false);
			RunMessage(Msg.LateUpdate);
			RunCoroutines(true);
			RunDestroys();
			RunSceneLoads();
			s_objects.RemoveAll(o => o.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_coroutines.RemoveAll(c => c.m_done);
		}

		// Destroys every object (DontDestroyOnLoad ones too; only their OnDisable/OnDestroy run) and clears time, pending loads,
		// registered Resources, PlayerPrefs' cache and the engine's statics. Registered scene builders and DeltaTime are kept.
		public static void Reset()
		{
			s_defer = 0;
			s_deferred.Clear();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && (object)go.m_transform.m_parent == null)
				{
					DestroyNow(go);
				}
			}
			foreach (IRequest r in s_requests.ToArray())
			{
				(r as IDisposable)?.Dispose();
			}
			s_requests.Clear();
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_pendingDestroys.Clear();
			s_timedDestroys.Clear();
			s_asyncLoads.Clear();
			s_pendingScene = null;
			s_time = s_unscaled = s_levelLoad = s_fixedTime = 0.0;
			s_frame = 0;
			Input.s_pointer = Vector3.zero;
			Input.s_key = KeyCode.None;
			Resources.Clear();
			PlayerPrefs.Clear();
			Random.InitState(20240601);
			Application.ClearQuitting();
			EventSystems.EventSystem.current = null;
			SocialPlatforms.Social.Active = null;
			RenderTexture.active = null;
		}

		// ---- lifecycle ----

		static MethodInfo[] Messages(Type t)
		{
			MethodInfo[] ms;
			if (!s_msgCache.TryGetValue(t, out ms))
			{
				ms = new MethodInfo[s_msgNames.Length];
				for (int i = 0; i < ms.Length; i++)
				{
					ms[i] = FindMethod(t, s_msgNames[i], 0);
				}
				s_msgCache[t] = ms;
			}
			return ms;
		}

		// A method by name on the type or its bases below MonoBehaviour, any access; argc -1: any, preferring none.
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			MethodInfo found;
			if (s_methodCache.TryGetValue((type, name, argc), out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(kAll))
				{
					int n = m.GetParameters().Length;
					if (m.Name == name && !m.IsGenericMethodDefinition && (argc >= 0 ? n == argc : n <= 1) && (found == null || n < found.GetParameters().Length))
					{
						found = m;
					}
				}
			}
			s_methodCache[(type, name, argc)] = found;
			return found;
		}

		internal static object Call(MethodInfo m, object target, object[] args)
		{
			return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		static void Send(MonoBehaviour b, Msg msg)
		{
			MethodInfo m = Messages(b.GetType())[(int)msg];
			if (m == null)
			{
				return;
			}
			try
			{
				object r = Call(m, b, null);
				if (msg == Msg.Start && r is IEnumerator e)
				{
					StartCoroutine(b, e, null);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		static void RunMessage(Msg msg)
		{
			int n = s_behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = s_behaviours[i];
				if (b.m_started && !b.m_destroyed && Messages(b.GetType())[(int)msg] != null && b.isActiveAndEnabled)
				{
					Send(b, msg);
				}
			}
		}

		// The application goes to the background (true) or comes back (false): OnApplicationPause(bool) on every active MonoBehaviour, as Unity sends it.
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				MethodInfo m = FindMethod(b.GetType(), "OnApplicationPause", 1);
				if (m != null && !b.m_destroyed && b.m_awoken && b.isActiveAndEnabled)
				{
					try
					{
						Call(m, b, new object[] { paused });
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}

		internal static void BroadcastQuit()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_destroyed && b.m_awoken)
				{
					Send(b, Msg.OnApplicationQuit);
				}
			}
		}

		static void Wake(MonoBehaviour b)
		{
			if (b.m_destroyed || !b.m_go.activeInHierarchy)
			{
				return;
			}
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				Send(b, Msg.Awake);
			}
			if (!b.m_destroyed && b.enabled && !b.m_live && b.m_go.activeInHierarchy)
			{
				b.m_live = true;
				Send(b, Msg.OnEnable);
			}
		}

		static void Flush()
		{
			while (s_deferred.Count > 0)
			{
				Object[] list = s_deferred.ToArray();
				s_deferred.Clear();
				foreach (Object o in list)
				{
					if (o is GameObject go)
					{
						Activate(go);
					}
					else
					{
						Wake((MonoBehaviour)o);
					}
				}
			}
		}

		static List<MonoBehaviour> Behaviours(GameObject root, bool activeOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			Stack<Transform> stack = new Stack<Transform>();
			stack.Push(root.m_transform);
			while (stack.Count > 0)
			{
				Transform t = stack.Pop();
				if (activeOnly && !t.m_go.m_activeSelf)
				{
					continue;
				}
				foreach (Component c in t.m_go.m_components)
				{
					if (c is MonoBehaviour b)
					{
						list.Add(b);
					}
				}
				for (int i = t.m_children.Count - 1; i >= 0; i--)
				{
					stack.Push(t.m_children[i]);
				}
			}
			return list;
		}

		// Takes the object's tree out of the scene: a prefab asset, whose copies live.
		internal static void MakePrefab(GameObject go)
		{
			if (go.m_asset)
			{
				return;
			}
			if (go.activeInHierarchy)
			{
				Deactivate(go);
			}
			go.m_asset = true;
			go.m_transform.SetParent(null, false);
			foreach (MonoBehaviour b in Behaviours(go, false))
			{
				s_deferred.RemoveAll(x => ReferenceEquals(x, b));
			}
			s_deferred.RemoveAll(o => o is GameObject g && g.m_transform.IsChildOf(go.m_transform));
			s_objects.RemoveAll(o => o.m_transform.IsChildOf(go.m_transform));
		}

		// The object has become active in hierarchy: Awake (first time) and OnEnable down its tree.
		internal static void Activate(GameObject go)
		{
			if (s_defer > 0)
			{
				s_deferred.Add(go);
				return;
			}
			foreach (MonoBehaviour b in Behaviours(go, true))
			{
				Wake(b);
			}
		}

		// The object has become inactive in hierarchy: OnDisable down its tree; their coroutines end.
		internal static void Deactivate(GameObject go)
		{
			foreach (MonoBehaviour b in Behaviours(go, false))
			{
				StopCoroutines(b, c => true);
				if (b.m_live && !b.m_go.activeInHierarchy)
				{
					b.m_live = false;
					Send(b, Msg.OnDisable);
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (!b.m_go.activeInHierarchy || !b.m_awoken)
			{
				return;
			}
			if (b.enabled && !b.m_live)
			{
				if (s_defer > 0)
				{
					s_deferred.Add(b);
				}
				else
				{
					b.m_live = true;
					Send(b, Msg.OnEnable);
				}
			}
			else if (!b.enabled && b.m_live)
			{
				b.m_live = false;
				Send(b, Msg.OnDisable);
			}
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.m_go = go;
			if (c is Transform t)
			{
				go.m_transform = t;
				go.m_components.Insert(0, c);
			}
			else
			{
				go.m_components.Add(c);
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return type == typeof(RectTransform) ? MakeRect(go) : go.m_transform;
			}
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: '" + type.Name + "' is not a component that can be added.");
				return null;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			if (c is IRectComponent)
			{
				MakeRect(go);
			}
			if (!IsEngineType(type))
			{
				Placeholders.Fill(c);
			}
			if (c is MonoBehaviour b)
			{
				s_behaviours.Add(b);
				if (go.activeInHierarchy)
				{
					if (s_defer > 0)
					{
						s_deferred.Add(b);
					}
					else
					{
						Wake(b);
					}
				}
			}
			return c;
		}

		// Swaps the object's Transform for a RectTransform in the same place of the tree.
		internal static RectTransform MakeRect(GameObject go)
		{
			Transform old = go.m_transform;
			if (old is RectTransform rt)
			{
				return rt;
			}
			rt = new RectTransform();
			rt.m_go = go;
			rt.m_localPosition = old.m_localPosition;
			rt.m_localRotation = old.m_localRotation;
			rt.m_localScale = old.m_localScale;
			rt.m_parent = old.m_parent;
			rt.m_children = old.m_children;
			if ((object)old.m_parent != null)
			{
				old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
			}
			foreach (Transform child in rt.m_children)
			{
				child.m_parent = rt;
			}
			go.m_components[0] = rt;
			go.m_transform = rt;
			old.m_destroyed = true;
			return rt;
		}

		internal static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if ((object)obj == null || obj.m_destroyed)
			{
				return;
			}
			if (t > 0f)
			{
				s_timedDestroys.Add(new KeyValuePair<Object, double>(obj, s_time + t));
			}
			else
			{
				s_pendingDestroys.Add(obj);
			}
		}

		static void RunDestroys()
		{
			for (int i = s_timedDestroys.Count - 1; i >= 0; i--)
			{
				if (s_time >= s_timedDestroys[i].Value - 1e-9)
				{
					s_pendingDestroys.Add(s_timedDestroys[i].Key);
					s_timedDestroys.RemoveAt(i);
				}
			}
			while (s_pendingDestroys.Count > 0)
			{
				Object[] list = s_pendingDestroys.ToArray();
				s_pendingDestroys.Clear();
				foreach (Object o in list)
				{
					DestroyNow(o);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				DestroyObject(go);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour b)
				{
					Kill(new List<MonoBehaviour> { b });
				}
				c.m_destroyed = true;
				c.m_go.m_components.RemoveAll(x => ReferenceEquals(x, c));
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		static readonly HashSet<object> s_dying = new HashSet<object>(ReferenceEqualityComparer.Instance);

		static void DestroyObject(GameObject go)
		{
			if (!s_dying.Add(go))
			{
				return;
			}
			try
			{
				Kill(Behaviours(go, false));
				List<GameObject> tree = new List<GameObject>();
				foreach (Component t in go.GetComponentsInChildren<Transform>(true))
				{
					tree.Add(t.m_go);
				}
				foreach (GameObject o in tree)
				{
					o.m_destroyed = true;
					foreach (Component c in o.m_components)
					{
						c.m_destroyed = true;
					}
				}
				go.m_transform.m_parent?.m_children.RemoveAll(x => ReferenceEquals(x, go.m_transform));
				go.m_transform.m_parent = null;
			}
			finally
			{
				s_dying.Remove(go);
			}
		}

		static void Kill(List<MonoBehaviour> list)
		{
			foreach (MonoBehaviour b in list)
			{
				StopCoroutines(b, c => true);
				if (b.m_live)
				{
					b.m_live = false;
					Send(b, Msg.OnDisable);
				}
			}
			foreach (MonoBehaviour b in list)
			{
				if (b.m_awoken && !b.m_destroyed)
				{
					Send(b, Msg.OnDestroy);
				}
				StopCoroutines(b, c => true);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (!owner.m_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_owner = owner, m_routine = routine, m_method = method };
			c.m_stack.Push(routine);
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_coroutines)
			{
				if (!c.m_done && ReferenceEquals(c.m_owner, owner) && match(c))
				{
					c.m_done = true;
				}
			}
		}

		static void Advance(Coroutine c)
		{
			while (true)
			{
				IEnumerator top = c.m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.m_done = true;
					return;
				}
				if (c.m_done)
				{
					return;
				}
				if (!more)
				{
					c.m_stack.Pop();
					if (c.m_stack.Count == 0)
					{
						c.m_done = true;
						ResumeWaiters(c);
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.m_stack.Push(nested);
					continue;
				}
				// Any yielded value other than a nested enumerator, WaitForSeconds, a Coroutine or
				// an AsyncOperation resumes in the next frame's pass after Update.
				// WaitForEndOfFrame resumes in the end-of-frame pass instead. A WaitForFixedUpdate
				// is treated the same way as these other values, whereas Unity resumes it right
				// after the FixedUpdate calls.
				c.m_wait = y;
				c.m_endOfFrame = y is WaitForEndOfFrame;
				c.m_readyFrame = s_frame + 1;
				if (y is WaitForSeconds w)
				{
					c.m_resumeAt = s_time + w.m_Seconds;
				}
				return;
			}
		}

		// Coroutines that yielded this one go on at once, as Unity's.
		static void ResumeWaiters(Coroutine done)
		{
			foreach (Coroutine w in s_coroutines.ToArray())
			{
				if (!w.m_done && ReferenceEquals(w.m_wait, done) && !w.m_owner.m_destroyed && w.m_owner.m_go.activeInHierarchy)
				{
					w.m_wait = null;
					Advance(w);
				}
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			int n = s_coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine c = s_coroutines[i];
				if (c.m_done || c.m_endOfFrame != endOfFrame)
				{
					continue;
				}
				if (c.m_owner.m_destroyed || !c.m_owner.m_go.activeInHierarchy)
				{
					c.m_done = true;
					continue;
				}
				if (!endOfFrame)
				{
					object w = c.m_wait;
					if (s_frame < c.m_readyFrame
						|| (w is WaitForSeconds && s_time < c.m_resumeAt - 1e-9)
						|| (w is Coroutine other && !other.m_done)
						|| (w is AsyncOperation op && !op.isDone))
					{
						continue;
					}
				}
				Advance(c);
			}
		}

		internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_destroyed)
				{
					continue;
				}
				MethodInfo m = FindMethod(c.GetType(), name, -1);
				if (m == null)
				{
					continue;
				}
				received = true;
				try
				{
					Call(m, c, m.GetParameters().Length == 0 ? null : new object[] { value });
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		// ---- scenes ----

		internal static void RequestLoad(string name) { s_pendingScene = name; }

		internal static AsyncOperation RequestLoadAsync(string name)
		{
			AsyncOperation op = new AsyncOperation { m_scene = name };
			s_asyncLoads.Add(op);
			return op;
		}

		static void RunSceneLoads()
		{
			if (s_pendingScene != null)
			{
				string name = s_pendingScene;
				s_pendingScene = null;
				LoadNow(name);
			}
			foreach (AsyncOperation op in s_asyncLoads.ToArray())
			{
				if (op.m_progress < 0.9f)
				{
					op.m_progress = Math.Min(0.9f, op.m_progress + 0.45f);
				}
				else if (op.allowSceneActivation)
				{
					s_asyncLoads.Remove(op);
					LoadNow(op.m_scene);
					op.m_progress = 1f;
					op.m_done = true;
				}
			}
		}

		static void LoadNow(string name)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && !go.m_dontDestroy && (object)go.m_transform.m_parent == null)
				{
					DestroyNow(go);
				}
			}
			s_levelLoad = s_time;
			Action build;
			if (!s_scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings (no builder registered with EngineLoop.RegisterScene).");
				return;
			}
			try
			{
				Deferred(build);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// ---- web requests: completion is taken in between frames, and frames wait (up to one frame of real time) while requests run ----

		static void PollRequests()
		{
			if (s_requests.Count == 0)
			{
				return;
			}
			Task[] tasks = s_requests.ConvertAll(r => r.Task).ToArray();
			Task.WaitAny(tasks, TimeSpan.FromSeconds(s_deltaTime));
			s_requests.RemoveAll(r => r.Poll());
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool pose, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null || original.m_destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject root = original as GameObject ?? (original as Component)?.m_go;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (root == null)
			{
				Object asset = (Object)NewInstance(original.GetType());
				CopyFields(original, asset, map);
				asset.m_name = original.name + "(Clone)";
				return asset;
			}
			List<Component> olds = new List<Component>();
			GameObject copy = CopyTree(root.m_transform, map, olds);
			foreach (Component old in olds)
			{
				CopyFields(old, (Component)map[old], map);
			}
			copy.m_name = root.m_name + "(Clone)";
			if ((object)parent != null)
			{
				copy.m_transform.m_parent = parent;
				parent.m_children.Add(copy.m_transform);
			}
			if (pose || (object)parent == null)
			{
				copy.m_transform.position = pose ? position : root.m_transform.position;
				copy.m_transform.rotation = pose ? rotation : root.m_transform.rotation;
			}
			foreach (Component old in olds)
			{
				if (map[old] is MonoBehaviour b)
				{
					s_behaviours.Add(b);
				}
			}
			if (copy.activeInHierarchy)
			{
				Activate(copy);
			}
			return (Object)map[original];
		}

		static GameObject CopyTree(Transform src, Dictionary<object, object> map, List<Component> olds)
		{
			GameObject go = new GameObject(src.m_go.m_name, src is RectTransform);
			go.m_activeSelf = src.m_go.m_activeSelf;
			go.tag = src.m_go.tag;
			go.layer = src.m_go.layer;
			map[src.m_go] = go;
			map[src] = go.m_transform;
			olds.Add(src);
			foreach (Component c in src.m_go.m_components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component n = (Component)NewInstance(c.GetType());
				Attach(go, n);
				map[c] = n;
				olds.Add(c);
			}
			foreach (Transform child in src.m_children)
			{
				GameObject cc = CopyTree(child, map, olds);
				cc.m_transform.m_parent = go.m_transform;
				go.m_transform.m_children.Add(cc.m_transform);
			}
			return go;
		}

		static object NewInstance(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		// Fields Unity would serialize: engine types keep all their state; the game's types their public or [SerializeField] fields.
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(kAll))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral || (!engine && !(Placeholders.IsSerialized(f) && Serializable(f.FieldType))))
					{
						continue;
					}
					f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serializable(t.GetGenericArguments()[0]);
			}
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType)
			{
				return v;
			}
			object mapped;
			if (v is Object o)
			{
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					n.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				}
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					n.Add(CopyValue(e, map, depth));
				}
				return n;
			}
			if (v is Events.UnityEventBase ev)
			{
				return ev.CloneFor(map);
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				return Activator.CreateInstance(t, v);
			}
			// Nested serializable class instances are copied only while depth is below 7, and
			// deeper ones stay shared with the original. Unity's serializer goes to a depth of 10
			// and leaves deeper levels unserialized rather than shared.
			if (depth < 7 && Serializable(t) && !typeof(Delegate).IsAssignableFrom(t))
			{
				object n = NewInstance(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return v;
		}
	}

	// Components that need a RectTransform on their object (Unity's RequireComponent(typeof(RectTransform))).
	internal interface IRectComponent
	{
	}

	public static class Time
	{
		/// <summary>
		/// Unity measures deltaTime from the real time between frames and scales it by
		/// Time.timeScale. This stub always returns the fixed DeltaTime, or 0.02 inside
		/// FixedUpdate, so every frame has the same length.
		/// </summary>
		public static float deltaTime { get { return EngineLoop.s_inFixed ? fixedDeltaTime : EngineLoop.DeltaTime; } }
		/// <summary>
		/// The stub has no timeScale, so this equals DeltaTime. Unlike Unity's deltaTime, it does
		/// not switch to the fixed step inside FixedUpdate.
		/// </summary>
		public static float unscaledDeltaTime { get { return EngineLoop.DeltaTime; } }
		/// <summary>
		/// This is fixed at 0.02 with no setter. In Unity, fixedDeltaTime defaults to 0.02 but can
		/// be set, which changes how often FixedUpdate runs. The frame loop here uses its own 0.02
		/// constant for the fixed step.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		/// <summary>
		/// Unity returns Time.fixedTime when Time.time is read inside FixedUpdate. This stub always
		/// returns the frame's time, even while s_inFixed is set.
		/// </summary>
		public static float time { get { return (float)EngineLoop.s_time; } }
		/// <summary>
		/// Unity's realtimeSinceStartup is wall-clock time and keeps rising within a frame. Here it
		/// is the sum of the simulated frame lengths, so it changes only when Step runs. It never
		/// reflects real time spent, including the wait in PollRequests.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)EngineLoop.s_unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)(EngineLoop.s_time - EngineLoop.s_levelLoad); } }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Applied at the end of the current frame.
		public static void LoadScene(string sceneName) { EngineLoop.RequestLoad(sceneName); }

		// Progress rises over two frames and holds at 0.9 while allowSceneActivation is false; then the scene loads at a frame's end.
		public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineLoop.RequestLoadAsync(sceneName); }
	}
}
