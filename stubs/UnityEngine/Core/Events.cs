// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners (those bound to
// an object of a copied hierarchy follow it into the copy).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		/// <summary>Instantiate's copy: a call bound to an object of the copied hierarchy (a button bound to
		/// its own component, as a scene binds it) goes to that object's copy; other listeners stay behind.</summary>
		internal abstract void CopyBound(UnityEventBase source, Dictionary<Object, Object> map);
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

		internal override void CopyBound(UnityEventBase source, Dictionary<Object, Object> map)
		{
			foreach (TAction call in ((UnityEventOf<TAction>)source).listeners)
			{
				if (call.Target is Object target && map.TryGetValue(target, out Object copy))
				{
					listeners.Add((TAction)System.Delegate.CreateDelegate(typeof(TAction), copy, call.Method));
				}
			}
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
