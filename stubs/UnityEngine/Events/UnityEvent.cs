// Stands in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
// Listeners are kept in a serialized list, so Instantiate copies them and points those aimed at the copied tree at the copies
// (this is how a host wires what Unity keeps as persistent calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventCalls<TAction> where TAction : Delegate
	{
		[SerializeField] List<TAction> calls = new List<TAction>();

		public void AddListener(TAction call) { calls.Add(call); }
		public void RemoveListener(TAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }

		protected List<TAction> Calls() { return new List<TAction>(calls); }
	}

	[Serializable]
	public class UnityEvent : UnityEventCalls<UnityAction>
	{
		public void Invoke() { foreach (UnityAction a in Calls()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventCalls<UnityAction<T0>>
	{
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventCalls<UnityAction<T0, T1>>
	{
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Calls()) a(arg0, arg1); }
	}
}
