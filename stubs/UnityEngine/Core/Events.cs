// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
	}

	public abstract class UnityEventOf<TAction> : UnityEventBase where TAction : System.Delegate
	{
		internal readonly List<TAction> listeners = new List<TAction>();

		public void AddListener(TAction call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(TAction call)
		{
			listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}
	}

	public class UnityEvent : UnityEventOf<UnityAction>
	{
		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToArray())
			{
				a();
			}
		}
	}

	public class UnityEvent<T0> : UnityEventOf<UnityAction<T0>>
	{
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in listeners.ToArray())
			{
				a(arg0);
			}
		}
	}
}
