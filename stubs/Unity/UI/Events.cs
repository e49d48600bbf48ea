// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents that keep runtime listeners and call them on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> listeners = new List<Delegate>();

		public void RemoveAllListeners()
		{
			this.listeners.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			this.listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			this.listeners.RemoveAll(d => d.Equals(call));
		}

		/// Calls every listener, in the order they were added.
		public void Invoke()
		{
			foreach (Delegate d in this.listeners.ToArray())
			{
				((UnityAction)d)();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			this.listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			this.listeners.RemoveAll(d => d.Equals(call));
		}

		/// Calls every listener with the argument, in the order they were added.
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in this.listeners.ToArray())
			{
				((UnityAction<T0>)d)(arg0);
			}
		}
	}
}
