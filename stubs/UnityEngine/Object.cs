// Stand-in for the Unity engine's Object, GameObject, Component, Behaviour and MonoBehaviour (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal bool destroyed, keepOnLoad;
		int id = --nextId;
		string objName = "";
		public virtual string name { get => objName; set => objName = value; }
		public int GetInstanceID() => id;
		internal Object ShallowCopy() { var o = (Object)MemberwiseClone(); o.id = --nextId; o.destroyed = false; return o; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => o is Object b ? this == b : o == null && !this;
		public override int GetHashCode() => id;
		public static implicit operator bool(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object a, Object b) { bool an = !a, bn = !b; return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (obj) Engine.QueueDestroy(obj, t); }
		/// <summary>
		/// Unity keeps only root objects and warns when given a child. This stub instead walks up
		/// from a child and marks its whole root hierarchy to survive loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { if (target is Component c) target = c.gameObject; if (target is GameObject g) g.transform.root.gameObject.keepOnLoad = true; }

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, (position, rotation));
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, (position, rotation));
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null);
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, (position, rotation));
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, (position, rotation));
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Clone(original, parent, worldPositionStays, null);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c) && (c is not Behaviour b || b.enabled));
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		/// <summary>
		/// Any string is accepted as a tag here, while Unity raises an error for a tag not defined
		/// in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;
		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			AddRaw(new Transform());
			Engine.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool active) { this.name = name; this.active = active; }

		internal void AddRaw(Component c) { c.go = this; components.Add(c); }

		public bool activeSelf => active;
		public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// An undefined tag simply compares unequal here, unlike Unity, which reports an error for
		/// a tag that is not defined.
		/// </summary>
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			var all = transform.Subtree().Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();
			active = value;
			foreach (var (g, was) in all)
				if (g.activeInHierarchy != was) { if (was) g.Deactivated(); else g.Activated(); }
		}
		internal void Activated() { foreach (var c in components.ToArray()) if (c is Behaviour b && !b.destroyed && activeInHierarchy) b.Wake(); }
		internal void Deactivated() { foreach (var c in components.ToArray()) { if (c is MonoBehaviour m) m.StopAllCoroutines(); if (c is Behaviour b) b.Sleep(); } }

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return transform;
			if (typeof(RectTransform).IsAssignableFrom(type) && components[0].GetType() != type)
			{
				var old = transform; var rt = (Transform)Activator.CreateInstance(type, true);
				rt.go = this; rt.CopyFrom(old); components[0] = rt; old.destroyed = true;
				return rt;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1 }) if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = Cloner.Create(type);
			Cloner.InitSerialized(c);
			AddRaw(c);
			if (c is Behaviour b && activeInHierarchy) b.Wake();
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => (Component)GetComponentsInChildren<Component>(includeInactive).FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.Subtree(includeInactive).SelectMany(t => t.gameObject.components).OfType<T>().ToArray();
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		public Component GetComponentInParent(Type type)
		{
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent(type); if (c != null) return c; }
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			for (var t = transform; t != null; t = t.parent) if (includeInactive || t.gameObject.activeInHierarchy) l.AddRange(t.gameObject.components.OfType<T>());
			return l.ToArray();
		}

		public static GameObject Find(string name)
		{
			var parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			var segs = parts.Where(s => s.Length > 0).ToArray();
			foreach (var g in Engine.objects)
			{
				if (!g.activeInHierarchy || g.name != segs[^1]) continue;
				var t = g.transform; bool ok = true;
				for (int i = segs.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == segs[i]; }
				if (ok && (!rooted || t.parent == null)) return g;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
		/// <summary>
		/// A tag that no object carries gives null here, whereas Unity throws when the tag is not
		/// defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go?.name; set { if (go != null) go.name = value; } }
		public string tag { get => go?.tag; set => go.tag = value; }
		public bool CompareTag(string t) => tag == t;
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type, bool includeInactive = false) => go.GetComponentInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public Component GetComponentInParent(Type type) => go.GetComponentInParent(type);
		public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		internal bool enabledRaw = true;
		internal bool awoken, onEnabled, started;
		public bool enabled
		{
			get => enabledRaw;
			set
			{
				if (enabledRaw == value) return;
				enabledRaw = value;
				if (go == null || destroyed || !go.activeInHierarchy) return;
				if (value) Wake(); else Sleep();
			}
		}
		public bool isActiveAndEnabled => enabledRaw && !destroyed && go != null && go.activeInHierarchy;

		internal void Wake()
		{
			if (Engine.Deferring && go != null) { if (!Engine.deferred.Contains(this)) Engine.deferred.Add(this); return; }
			if (!awoken) { awoken = true; Engine.Message(this, "Awake"); Engine.Message(this, "OnApplicationPause", false); } // Unity calls it after Awake as an object starts
			if (enabledRaw && !onEnabled && !destroyed && go.activeInHierarchy) { onEnabled = true; Engine.Message(this, "OnEnable"); }
		}
		internal void Sleep()
		{
			if (!onEnabled) return;
			onEnabled = false; Engine.Message(this, "OnDisable");
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.target == this);
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.target == this && i.method == methodName);
		public bool IsInvoking() => Engine.invokes.Any(i => i.target == this);
		public bool IsInvoking(string methodName) => Engine.invokes.Any(i => i.target == this && i.method == methodName);

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (go != null && !go.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
			var c = new Coroutine(this, routine);
			coroutines.Add(c);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines) if (c.Root == routine) c.done = true; }
		public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; }
	}
}
