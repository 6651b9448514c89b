// Stand-in for Unity's UnityEngine.Events (engine not rebuilt): UnityEvent and UnityAction, listeners added in code and invoked in order;
// Instantiate keeps the calls to methods of objects (as Unity keeps an event's persistent calls), retargeted to the copy.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	// Instantiate copies the calls to a method of an object (what the inspector holds), retargeted to the copy's own objects.
	internal interface ICalls { void CopyCallsTo(object copy, Func<Delegate, Delegate> retarget); }

	[Serializable]
	public abstract class UnityEventBase<TAction> : ICalls where TAction : Delegate
	{
		protected readonly List<TAction> calls = new List<TAction>();
		public void AddListener(TAction call) { this.calls.Add(call); }
		protected TAction[] Calls() { return this.calls.ToArray(); }
		void ICalls.CopyCallsTo(object copy, Func<Delegate, Delegate> retarget)
		{
			foreach (TAction c in this.calls) if (c.Target is Object) ((UnityEventBase<TAction>)copy).calls.Add((TAction)retarget(c));
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase<UnityAction>
	{
		public void Invoke() { foreach (var c in this.Calls()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
	{
		public void Invoke(T0 a) { foreach (var c in this.Calls()) c(a); }
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>>
	{
		public void Invoke(T0 a, T1 b, T2 c0, T3 d) { foreach (var c in this.Calls()) c(a, b, c0, d); }
	}
}
