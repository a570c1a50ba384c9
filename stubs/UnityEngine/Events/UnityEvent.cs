// Stand-in for the Unity engine's UnityEngine.Events (UnityAction, UnityEvent); engine not available here.
// Invoke runs a snapshot of the listeners taken before the first call (persistent calls first, as Unity),
// skipping listeners whose target object was destroyed. RemoveListener removes every equal delegate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// A call bound in the scene (inspector); Instantiate copies it with its target remapped. arguments null = pass the event's own.
	[Serializable]
	internal class PersistentCall
	{
		public Object target;
		public string methodName;
		public object[] arguments;

		internal void Invoke(object[] eventArgs)
		{
			var args = arguments ?? eventArgs;
			var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.First(x => x.Name == methodName && x.GetParameters().Length == args.Length);
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] List<Delegate> m_Calls = new List<Delegate>();

		internal List<PersistentCall> persistentCalls => m_PersistentCalls ??= new List<PersistentCall>();
		List<Delegate> calls => m_Calls ??= new List<Delegate>();

		public void RemoveAllListeners() => calls.Clear();
		protected void AddCall(Delegate call) => calls.Add(call);
		protected void RemoveCall(Delegate call) => calls.RemoveAll(c => c.Equals(call));

		protected void Fire(object[] args, Action<Delegate> run)
		{
			var snapshot = persistentCalls.Cast<object>().Concat(calls).ToArray();
			foreach (var c in snapshot)
			{
				if (c is PersistentCall p) { if (p.target != null) p.Invoke(args); }
				else if (!(((Delegate)c).Target is Object o) || o != null) run((Delegate)c);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => AddCall(call);
		public void RemoveListener(UnityAction call) => RemoveCall(call);
		public void Invoke() => Fire(new object[0], d => ((UnityAction)d)());
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => AddCall(call);
		public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
		public void Invoke(T0 arg0) => Fire(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
	}
}
