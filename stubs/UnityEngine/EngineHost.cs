// Stands in for the Unity player itself: the object registry, the messages, the frame loop, scenes and the device input.
// The start (player/) and the tests drive the game through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public MethodInfo method;
			public float due;
			public float repeat;
		}

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static List<string> sceneNames = new List<string>();
		internal static string loadedScene = string.Empty;
		static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static string pendingScene;
		static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static int suppress;
		static List<Component> deferred = new List<Component>();
		static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static bool quitPending;

		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage Language { get; set; } = SystemLanguage.English;
		public static bool QuitRequested { get; private set; }
		public static string[] JoystickNames { get; set; } = new string[0];

		// Other stand-ins clear their own static state here (EventSystem.current, Selectable.allSelectables, ...).
		internal static Action Resetting;
		// Called at the end of every frame, for stand-ins that finish something over time.
		internal static Action FrameEnded;

		public static void Reset()
		{
			if (Resetting != null)
				Resetting();
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			resources.Clear();
			sceneNames.Clear();
			sceneBuilders.Clear();
			loadedScene = string.Empty;
			pendingScene = null;
			destroyQueue.Clear();
			deferred.Clear();
			suppress = 0;
			quitPending = false;
			QuitRequested = false;
			Platform = RuntimePlatform.LinuxPlayer;
			Language = SystemLanguage.English;
			JoystickNames = new string[0];
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Cursor.visible = true;
			// Seeds Random with 0 on every reset, so runs repeat the same numbers; the Unity
			// player seeds it differently at each start.
			Random.InitState(0);
		}

		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }

		public static void RegisterScene(string name, Action build)
		{
			if (!sceneNames.Contains(name))
				sceneNames.Add(name);
			sceneBuilders[name] = build;
		}

		public static GameObject NewPrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.asset = true;
			return go;
		}

		public static IEnumerable<GameObject> RootObjects()
		{
			return objects.FindAll(go => !go.destroyed && !go.asset && go.tr.parentT == null);
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		/// <summary>
		/// No FixedUpdate, OnGUI, physics or rendering runs in this frame; Unity calls FixedUpdate
		/// zero or more times before Update.
		/// </summary>
		public static void Frame()
		{
			if (QuitRequested)
				return;
			Time.BeginFrame();
			Input.BeginFrame();
			if (pendingScene != null)
				LoadPendingScene();
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour b in live)
			{
				if (!b.started && Ready(b))
				{
					b.started = true;
					IEnumerator routine = Message(b, "Start") as IEnumerator;
					if (routine != null)
						b.StartCoroutine(routine);
				}
			}
			foreach (MonoBehaviour b in live)
				if (b.started && Ready(b))
					Message(b, "Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (MonoBehaviour b in LiveBehaviours())
				if (b.started && Ready(b))
					Message(b, "LateUpdate");
			RunCoroutines(true);
			// Pending destroys run after the end-of-frame coroutines here, so a coroutine resumed
			// by WaitForEndOfFrame still finds objects destroyed earlier in this frame; Unity
			// destroys them before rendering, and so before that coroutine resumes.
			RunDestroys();
			if (FrameEnded != null)
				FrameEnded();
			Input.EndFrame();
			Time.EndFrame();
			if (quitPending)
				Quit();
		}

		public static void Quit()
		{
			if (QuitRequested)
				return;
			QuitRequested = true;
			foreach (MonoBehaviour b in LiveBehaviours())
				if (b.awoken && !b.IsDead)
					Message(b, "OnApplicationQuit");
			foreach (GameObject root in RootObjects())
				DestroyNow(root);
		}

		public static void KeyDown(KeyCode key) { Input.Press(key, true); }
		public static void KeyUp(KeyCode key) { Input.Press(key, false); }

		public static void SetMouse(Vector3 position, int button, bool down)
		{
			Input.mouse = position;
			Input.Press(KeyCode.Mouse0 + button, down);
		}

		public static void SetTouches(params Touch[] touches)
		{
			Input.touchList = (Touch[])touches.Clone();
			if (Input.simulateMouseWithTouches && touches.Length > 0)
				SetMouse(touches[0].position, 0, touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled);
		}

		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void SetButton(string name, bool down) { Input.Press(name, down); }

		internal static bool IsLive(GameObject go)
		{
			return go != null && !go.destroyed && !go.dying && !go.asset && go.activeInHierarchy;
		}

		static bool Ready(MonoBehaviour b) { return b.awoken && b.isEnabled && !b.IsDead && IsLive(b.go); }

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> r = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (IsLive(go))
					foreach (Component c in go.components)
						if (c is MonoBehaviour)
							r.Add((MonoBehaviour)c);
			return r;
		}

		internal static MethodInfo FindMethod(Type type, string name, bool allowArgument)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name, allowArgument), out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= (allowArgument ? 1 : 0)
						&& (found == null || m.GetParameters().Length > found.GetParameters().Length))
						found = m;
			methods[(type, name, allowArgument)] = found;
			return found;
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static object Message(Component c, string name, object argument = null)
		{
			if (!(c is MonoBehaviour))
				return null;
			MethodInfo m = FindMethod(c.GetType(), name, argument != null);
			return m == null ? null : Call(c, m, m.GetParameters().Length == 1 ? new[] { argument } : null);
		}

		static bool Enabled(Component c) { return !(c is Behaviour) || ((Behaviour)c).isEnabled; }

		static void Awaken(Component c)
		{
			c.awoken = true;
			Message(c, "Awake");
			if (Enabled(c) && !c.IsDead && IsLive(c.go))
				Message(c, "OnEnable");
		}

		internal static void Added(Component c)
		{
			if (suppress > 0)
				deferred.Add(c);
			else if (IsLive(c.go))
				Awaken(c);
		}

		internal static List<Component> BeginDefer()
		{
			List<Component> outer = deferred;
			deferred = new List<Component>();
			suppress++;
			return outer;
		}

		internal static void EndDefer(List<Component> outer)
		{
			List<Component> mine = deferred;
			deferred = outer;
			suppress--;
			if (suppress > 0)
				outer.AddRange(mine);
			else
				foreach (Component c in mine)
					if (!c.awoken && !c.IsDead && IsLive(c.go))
						Awaken(c);
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (go.asset || go.dying)
				return;
			if (!active)
				StopCoroutines(co => co.owner.go == go);
			foreach (Component c in go.components.ToArray())
			{
				if (c.IsDead || c.go != go)
					continue;
				if (active && !c.awoken)
					Added(c);
				else if (c.awoken && Enabled(c))
					Message(c, active ? "OnEnable" : "OnDisable");
				if (active && !go.activeInHierarchy)
					return;
			}
			foreach (Transform t in go.tr.children.ToArray())
				if (t.go.selfActive)
					ActiveChanged(t.go, active);
		}

		internal static void ScheduleDestroy(Object o, float t) { destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		static void RunDestroys()
		{
			for (bool any = true; any;)
			{
				any = false;
				foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
				{
					if (d.Value > Time.time + 1e-4f)
						continue;
					destroyQueue.Remove(d);
					DestroyNow(d.Key);
					any = true;
				}
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed)
				return;
			GameObject go = o as GameObject;
			Component comp = o as Component;
			if (go != null)
			{
				if (go.dying)
					return;
				if (IsLive(go))
					ActiveChanged(go, false);
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					g.dying = true;
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (c.awoken && !g.asset)
							Message(c, "OnDestroy");
				if (go.tr.parentT != null)
					go.tr.parentT.children.Remove(go.tr);
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					objects.Remove(g);
					foreach (Component c in g.components)
						Forget(c);
				}
			}
			else if (comp is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (comp != null)
			{
				if (comp.awoken && Enabled(comp) && IsLive(comp.go))
					Message(comp, "OnDisable");
				if (comp.awoken && !comp.go.asset)
					Message(comp, "OnDestroy");
				comp.go.components.Remove(comp);
				Forget(comp);
			}
			else
				o.destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform t in go.tr.children)
				Collect(t.go, tree);
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			invokes.RemoveAll(i => i.owner == (object)c);
			StopCoroutines(co => co.owner == (object)c);
		}

		static void LoadPendingScene()
		{
			string name = pendingScene;
			pendingScene = null;
			Action build;
			if (!sceneBuilders.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject root in RootObjects())
				if (!root.keepOnLoad)
					DestroyNow(root);
			loadedScene = name;
			List<Component> outer = BeginDefer();
			try
			{
				build();
			}
			finally
			{
				EndDefer(outer);
			}
			Time.LevelLoaded();
			foreach (MonoBehaviour b in LiveBehaviours())
				if (Ready(b))
					Message(b, "OnLevelWasLoaded", sceneNames.IndexOf(name));
		}

		internal static void LoadScene(string name) { pendingScene = name; }

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || Time.time + 1e-4f < i.due)
					continue;
				if (i.repeat > 0f)
					i.due += i.repeat;
				else
					invokes.Remove(i);
				Call(i.owner, i.method, null);
			}
		}

		internal static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || c.done)
			{
				c.done = true;
				coroutines.Remove(c);
				foreach (Coroutine parent in coroutines.ToArray())
					if (parent.waitFor == c && !parent.done && Time.frameCount >= parent.resumeFrame)
						Step(parent);
				return;
			}
			object y = c.routine.Current;
			c.resumeFrame = Time.frameCount + 1;
			c.waitFor = y;
			if (y is WaitForSeconds)
				c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is IEnumerator)
				c.waitFor = c.owner.StartCoroutine((IEnumerator)y);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waitFor;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || Time.frameCount < c.resumeFrame)
				return false;
			if (w is Coroutine)
				return ((Coroutine)w).done;
			// Any other yielded value, such as an AsyncOperation, resumes the coroutine on the
			// next frame here; Unity holds the coroutine until that operation is done.
			return !(w is WaitForSeconds) || Time.time + 1e-4f >= c.resumeTime;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && Ready(c, endOfFrame))
					Step(c);
		}

		internal static void StopCoroutines(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines.FindAll(match))
				c.done = true;
			coroutines.RemoveAll(match);
		}
	}
}
