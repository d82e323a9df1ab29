// Stand-in for the Unity engine: UnityEngine.Events. An inspector link is a listener the start adds.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		public abstract void RemoveAllListeners();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> _listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { _listeners.Add(call); }
		/// <summary>
		/// Removes only the first match of a listener added twice, while Unity's RemoveListener
		/// removes all its matches.
		/// </summary>
		public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
		public override void RemoveAllListeners() { _listeners.Clear(); }
		public void Invoke() { foreach (UnityAction a in _listeners.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }
		public override void RemoveAllListeners() { _listeners.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in _listeners.ToArray()) a(arg0); }
	}
}
