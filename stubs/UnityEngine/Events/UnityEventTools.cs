// Stand-in for the Unity editor's UnityEditor.Events.UnityEventTools: binds a persistent (scene/prefab) listener,
// as the inspector's OnClick list does; Instantiate copies these bindings, remapped into the copy.
using System;
using UnityEngine.Events;

namespace UnityEditor.Events
{
	public static class UnityEventTools
	{
		public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => Add(unityEvent, call, new object[0]);
		public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => Add(unityEvent, call, null);
		public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) => Add(unityEvent, call, new object[] { argument });

		static void Add(UnityEventBase unityEvent, Delegate call, object[] arguments)
		{
			if (!(call.Target is UnityEngine.Object target)) throw new ArgumentException("Could not register callback " + call.Method.Name + ": its target is not a UnityEngine.Object");
			unityEvent.persistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name, arguments = arguments });
		}
	}
}
