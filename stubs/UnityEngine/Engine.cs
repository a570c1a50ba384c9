// Stand-in for the Unity engine's player loop: the driver a host and tests use to run frames (engine not available here).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Inv { public MonoBehaviour target; public string method; public float due; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Inv> invokes = new List<Inv>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly ConcurrentDictionary<(Type, string), MethodInfo> methods = new ConcurrentDictionary<(Type, string), MethodInfo>();
		static string sceneToLoad;

		/// <summary>Game time of one frame (before Time.timeScale). Run(seconds) counts unscaled time.</summary>
		public static float FrameTime = 1f / 30f;
		/// <summary>Called with the scene name after SceneManager.LoadScene has cleared the old scene.</summary>
		public static Action<string> SceneLoader;
		public static string DataPath = Environment.GetEnvironmentVariable("GAME_DATA") is { Length: > 0 } d ? d : "./data/player";
		/// <summary>Every live GameObject (active or not).</summary>
		public static IReadOnlyList<GameObject> Objects => objects;
		/// <summary>Messages of Debug.LogError / LogException since the last Reset.</summary>
		public static readonly List<string> Errors = new List<string>();

		public static void Post(Action a) => posted.Enqueue(a);

		static int building;
		internal static List<Behaviour> deferred = new List<Behaviour>();
		internal static bool Deferring => building > 0;
		/// <summary>Runs build (which creates a scene's objects) as Unity loads a scene: Awake and OnEnable of every active
		/// component run only after build returns, in creation order, so Awake can find any object of the scene.</summary>
		public static void BuildScene(Action build)
		{
			building++;
			try { build(); }
			finally
			{
				if (--building == 0)
					while (deferred.Count > 0)
					{
						var list = deferred.ToList(); deferred.Clear();
						foreach (var b in list) if (!b.destroyed && b.gameObject.activeInHierarchy) b.Wake();
					}
			}
		}

		public static void Run(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - FrameTime * 0.01f;
			while (Time.realtimeSinceStartup < end) Frame();
		}

		/// <summary>When true (env GAME_REALTIME=1) each frame also waits FrameTime of wall-clock time, for game code that times with DateTime.UtcNow.</summary>
		public static bool RealTime = Environment.GetEnvironmentVariable("GAME_REALTIME") == "1";

		public static void Frame()
		{
			if (RealTime) System.Threading.Thread.Sleep((int)(FrameTime * 1000));
			Time.frameCount++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.unscaledDeltaTime = FrameTime;
			Time.time += Time.deltaTime;
			// fixedTime is simply set equal to time each frame here. Unity advances fixedTime in
			// steps of fixedDeltaTime, so there it can lag behind time.
			Time.fixedTime = Time.time;
			// realtimeSinceStartup advances by exactly FrameTime per frame, even when RealTime
			// sleeps. In Unity it follows the wall clock and ignores timeScale.
			Time.realtimeSinceStartup += FrameTime;
			Input.BeginFrame();
			for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--) Safe(a);
			var live = Behaviours().ToList();
			foreach (var b in live) if (!b.started && b.isActiveAndEnabled) { b.started = true; Message(b, "Start"); }
			// Exactly one physics step runs per frame here. Unity runs zero or more fixed steps
			// per frame, depending on how much time has passed against fixedDeltaTime.
			Physics.Step(); // as in Unity: after Start, before Update (OnTrigger* see Start's work)
			foreach (var b in live) if (b.started && b.isActiveAndEnabled && b is MonoBehaviour) Message(b, "Update");
			foreach (var c in coroutines.ToArray()) c.Tick();
			coroutines.RemoveAll(c => c.done);
			foreach (var i in invokes.Where(i => i.due <= Time.time + 1e-5f).ToList())
			{
				if (!i.target) { invokes.Remove(i); continue; }
				invokes.Remove(i);
				var m = FindMethod(i.target.GetType(), i.method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
				else Safe(() => m.Invoke(i.target, null));
			}
			foreach (var b in Behaviours().ToList()) if (b.started && b.isActiveAndEnabled && b is MonoBehaviour) Message(b, "LateUpdate");
			foreach (var c in coroutines.ToArray()) c.Tick(true);
			foreach (var d in destroys.Where(d => d.due <= Time.time + 1e-5f).ToList()) { destroys.Remove(d); DestroyNow(d.obj); }
			Input.EndFrame();
			if (sceneToLoad != null)
			{
				var s = sceneToLoad; sceneToLoad = null;
				foreach (var g in objects.Where(g => g.transform.parent == null && !g.keepOnLoad).ToList()) DestroyNow(g);
				SceneManagement.SceneManager.active = s;
				if (SceneLoader != null) BuildScene(() => SceneLoader(s));
			}
		}

		/// <summary>Calls OnApplicationPause(paused) on every active component.</summary>
		public static void Pause(bool paused)
		{
			foreach (var b in Behaviours().ToList()) if (b.gameObject.activeInHierarchy) Message(b, "OnApplicationPause", paused);
		}

		public static void Reset()
		{
			foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g, false);
			objects.Clear(); deferred.Clear(); building = 0; invokes.Clear(); coroutines.Clear(); destroys.Clear(); Errors.Clear();
			while (posted.TryDequeue(out _)) { }
			sceneToLoad = null;
			Time.Reset(); Input.EndFrame(); Input.BeginFrame(); Input.EndFrame(); Physics.Reset();
			Application.Reset(); SceneManagement.SceneManager.active = "main";
		}

		internal static void LoadScene(string name) => sceneToLoad = name;

		static IEnumerable<Behaviour> Behaviours() => objects.ToList().SelectMany(g => g.components).OfType<Behaviour>();

		internal static void Safe(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
		}

		internal static MethodInfo FindMethod(Type type, string name) => methods.GetOrAdd((type, name), k =>
		{
			for (var t = k.Item1; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
			{
				var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == k.Item2).ToList();
				var m = ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault();
				if (m != null) return m;
			}
			return null;
		});

		static readonly ConcurrentDictionary<MethodInfo, Type[]> paramTypes = new ConcurrentDictionary<MethodInfo, Type[]>();
		internal static void Message(Behaviour b, string name, object arg = null)
		{
			if (b is not MonoBehaviour mb) return;
			var m = FindMethod(b.GetType(), name);
			if (m == null) return;
			var ps = paramTypes.GetOrAdd(m, x => x.GetParameters().Select(p => p.ParameterType).ToArray());
			if (ps.Length > 1 || (ps.Length == 1 && arg != null && !ps[0].IsInstanceOfType(arg))) return;
			object r = null;
			try { r = m.Invoke(b, ps.Length == 0 ? null : new[] { arg }); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
			// Any message method that returns an IEnumerator is started as a coroutine here,
			// including Update and LateUpdate. Unity allows this for Start but reports an error
			// for an Update written as a coroutine.
			if (r is IEnumerator e2 && name != "OnDestroy" && name != "OnDisable") mb.StartCoroutine(e2);
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time) =>
			invokes.Add(new Inv { target = target, method = method, due = Time.time + Math.Max(time, 0) });

		internal static void QueueDestroy(Object obj, float t) { if (!destroys.Any(d => ReferenceEquals(d.obj, obj))) destroys.Add((obj, Time.time + t)); }

		internal static void DestroyNow(Object obj, bool messages = true)
		{
			if (obj is Transform) obj = ((Transform)obj).gameObject;
			if (!obj) return;
			if (obj is GameObject g)
			{
				var all = g.transform.Subtree().ToList();
				if (messages)
					foreach (var t in all)
						foreach (var c in t.gameObject.components.ToArray()) if (c is Behaviour b) { if (t.gameObject.activeInHierarchy) b.Sleep(); }
				g.active = false;
				g.transform.parentT?.children.Remove(g.transform);
				g.transform.parentT = null;
				foreach (var t in all)
				{
					if (messages) foreach (var c in t.gameObject.components.ToArray()) if (c is Behaviour b && b.awoken) Message(b, "OnDestroy");
					foreach (var c in t.gameObject.components) Kill(c);
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
			}
			else if (obj is Component c)
			{
				if (c is Behaviour b && messages) { b.Sleep(); if (b.awoken) Message(b, "OnDestroy"); }
				c.gameObject?.components.Remove(c);
				Kill(c);
			}
			else obj.destroyed = true;
		}

		static void Kill(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour m) { m.StopAllCoroutines(); invokes.RemoveAll(i => i.target == (object)m); }
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object wait;
		float waitUntil;
		int stepFrame;
		internal IEnumerator Root;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; Root = routine; stack.Push(routine); }

		internal void Tick(bool endOfFrame = false)
		{
			if (done) return;
			if (!owner || (owner.gameObject != null && !owner.gameObject.activeInHierarchy)) { done = true; return; }
			if (endOfFrame != (wait is WaitForEndOfFrame) || (!endOfFrame && stepFrame == Time.frameCount)) return;
			if (wait is WaitForSeconds && Time.time + 1e-5f < waitUntil) return;
			if (wait is Coroutine c && !c.done) return;
			Step();
		}

		internal void Step()
		{
			wait = null; stepFrame = Time.frameCount;
			try
			{
				while (!done && stack.Count > 0)
				{
					var top = stack.Peek();
					if (!top.MoveNext()) { stack.Pop(); continue; }
					var cur = top.Current;
					if (cur is IEnumerator e) { stack.Push(e); continue; }
					wait = cur;
					if (cur is WaitForSeconds w) waitUntil = Time.time + w.seconds;
					return;
				}
			}
			catch (Exception ex) { Debug.LogException(ex); }
			done = true;
		}
	}
}
