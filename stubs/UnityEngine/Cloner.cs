// Stand-in for the Unity engine's Instantiate: deep copy of a GameObject hierarchy (engine not available here).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();
		static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };

		// Unity's serializer gives a new component's serialized fields their non-null defaults: "" strings, empty arrays and lists, new [Serializable] objects.
		internal static void InitSerialized(object o, int depth = 0)
		{
			if (depth > 7) return;
			for (var t = o.GetType(); t != null && t.Namespace?.StartsWith("UnityEngine") != true && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || f.GetValue(o) != null) continue;
					var ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(o, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1 && !typeof(Delegate).IsAssignableFrom(ft.GetElementType())) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
					else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false)
						&& ft.Namespace?.StartsWith("System") != true && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
					{ var n = Activator.CreateInstance(ft, true); f.SetValue(o, n); InitSerialized(n, depth + 1); }
				}
		}

		internal static Component Create(Type type)
		{
			try { return (Component)Activator.CreateInstance(type, true); }
			catch (MissingMethodException) { return (Component)RuntimeHelpers.GetUninitializedObject(type); }
		}

		static FieldInfo[] Fields(Type type) => fieldCache.GetOrAdd(type, t =>
		{
			var l = new List<FieldInfo>();
			// Every instance field of the game's own classes is collected, private ones without
			// SerializeField included, and only [NonSerialized] fields declared in UnityEngine
			// types are dropped. Unity's Instantiate copies only serialized fields and leaves the
			// rest as the new object's constructor sets them. So in this stub, the clone also gets
			// the original's private state, delegates, and HashSet, Queue and Dictionary contents.
			for (; t != null && !engineBases.Contains(t); t = t.BaseType)
				l.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !(f.IsDefined(typeof(NonSerializedAttribute)) && f.DeclaringType.Namespace?.StartsWith("UnityEngine") == true)));
			return l.ToArray();
		});

		internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? place)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var src = srcGo.transform.Subtree().ToList();
			foreach (var t in src)
			{
				var g = new GameObject(t.gameObject.name, t.gameObject.active) { tag = t.gameObject.tag, layer = t.gameObject.layer };
				map[t.gameObject] = g;
				foreach (var c in t.gameObject.components)
				{
					var n = c is Transform ? (Component)Activator.CreateInstance(c.GetType(), true) : Create(c.GetType());
					g.AddRaw(n);
					map[c] = n;
				}
			}
			foreach (var t in src)
			{
				var nt = (Transform)map[t];
				nt.localPosition = t.localPosition; nt.localRotation = t.localRotation; nt.localScale = t.localScale;
				if (t != srcGo.transform) { nt.parentT = (Transform)map[t.parentT]; nt.parentT.children.Add(nt); }
			}
			var seen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (var kv in map)
				if (kv.Key is Component c) CopyFields(c, kv.Value, map, seen);
			var root = (GameObject)map[srcGo];
			root.name = srcGo.name + "(Clone)";
			var rt = root.transform; var st = srcGo.transform;
			if (parent == null || place != null || worldStays)
			{
				var pos = place?.pos ?? st.position; var rot = place?.rot ?? st.rotation;
				if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
				rt.position = pos; rt.rotation = rot;
			}
			else { rt.parentT = parent; parent.children.Add(rt); }
			foreach (var t in src) Engine.objects.Add(((Transform)map[t]).gameObject);
			foreach (var t in src)
			{
				var g = ((Transform)map[t]).gameObject;
				if (g.activeInHierarchy && !g.destroyed) g.Activated();
			}
			return map[original];
		}

		static void CopyFields(Component from, Object to, Dictionary<Object, Object> map, Dictionary<object, object> seen)
		{
			if (from is Behaviour fb) ((Behaviour)to).enabledRaw = fb.enabledRaw;
			if (from is Transform) { if (from is RectTransform r) ((RectTransform)to).CopyRect(r); return; }
			foreach (var f in Fields(from.GetType()))
			{
				var v = f.GetValue(from);
				f.SetValue(to, Copy(v, map, seen, f.GetValue(to)));
			}
		}

		static object Copy(object v, Dictionary<Object, Object> map, Dictionary<object, object> seen, object current)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || t.IsPointer) return v;
			if (seen.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				seen[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, seen, null), i);
				return na;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(HashSet<>) || t.GetGenericTypeDefinition() == typeof(Queue<>)))
			{
				var nl = Activator.CreateInstance(t);
				seen[v] = nl;
				var add = t.GetMethod(t.GetGenericTypeDefinition() == typeof(Queue<>) ? "Enqueue" : "Add");
				foreach (var e in (IEnumerable)v) add.Invoke(nl, new[] { Copy(e, map, seen, null) });
				return nl;
			}
			if (v is IDictionary d)
			{
				var nd = (IDictionary)Activator.CreateInstance(t);
				seen[v] = nd;
				foreach (DictionaryEntry e in d) nd[Copy(e.Key, map, seen, null)] = Copy(e.Value, map, seen, null);
				return nd;
			}
			if (t.IsValueType) return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(f => !f.FieldType.IsValueType) ? CopyPlain(v, seen, map) : v;
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true) return CopyPlain(v, seen, map);
			return v;
		}

		static object CopyPlain(object v, Dictionary<object, object> seen, Dictionary<Object, Object> map)
		{
			var t = v.GetType();
			var n = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
			if (!t.IsValueType) seen[v] = n;
			for (var bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
				foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
					var fv = f.GetValue(v);
					f.SetValue(n, Copy(fv, map, seen, null));
				}
			return n;
		}
	}
}
