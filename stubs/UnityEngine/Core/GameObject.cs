// Stand-in for UnityEngine's GameObject, Component, Behaviour and MonoBehaviour: active state, components,
// lookups, tags, SendMessage, coroutines and Invoke; the lifecycle itself runs in UnityEngine.StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool live, keep, activeFlag = true;
		readonly RectTransform rt;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			rt = new RectTransform();
			rt.go = this;
			comps.Add(rt);
			if (Engine.templateDepth == 0)
			{
				Engine.AddLive(this);
			}
		}

		public Transform transform
		{
			get { return rt; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws a
		/// UnityException when the tag is not defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any integer is kept as the layer here, while Unity logs an error for a value outside 0
		/// to 31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return activeFlag; }
		}

		public bool activeInHierarchy
		{
			get { return live && ActiveChain; }
		}

		/// <summary>Active in its own hierarchy, in the scene or not (a prefab template's lookups use this).</summary>
		internal bool ActiveChain
		{
			get { return !destroyed && activeFlag && (rt.parentT == null || rt.parentT.go.ActiveChain); }
		}

		public void SetActive(bool value)
		{
			if (destroyed)
			{
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			}
			if (activeFlag == value)
			{
				return;
			}
			bool was = activeInHierarchy;
			activeFlag = value;
			Engine.ActiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return rt;
			}
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: cannot add " + type.Name + " to " + name);
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type need in req.types)
				{
					if (need != null && GetComponent(need) == null)
					{
						AddComponent(need);
					}
				}
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (live)
			{
				Engine.components.Add(c);
				if (activeInHierarchy)
				{
					Engine.Wake(c);
				}
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps)
			{
				if (c is T t && !c.destroyed)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in comps)
			{
				if (c.GetType().Name == type && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in comps)
			{
				if (c is T t && !c.destroyed)
				{
					list.Add(t);
				}
			}
			return list.ToArray();
		}

		internal void Collect(Type type, bool includeInactive, List<Component> into, bool firstOnly)
		{
			if (!includeInactive && !ActiveChain)
			{
				return;
			}
			foreach (Component c in comps)
			{
				if (type.IsInstanceOfType(c) && !c.destroyed)
				{
					into.Add(c);
					if (firstOnly)
					{
						return;
					}
				}
			}
			foreach (Transform k in rt.kids)
			{
				if (firstOnly && into.Count > 0)
				{
					return;
				}
				k.go.Collect(type, includeInactive, into, firstOnly);
			}
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(typeof(T), includeInactive, list, true);
			return list.Count > 0 ? (T)(object)list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(typeof(T), includeInactive, list, false);
			return list.ConvertAll(c => (T)(object)c).ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(type, includeInactive, list, false);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = rt; t != null; t = t.parentT)
			{
				if (t.go.ActiveChain)
				{
					T found = t.go.GetComponent<T>();
					if (found != null)
					{
						return found;
					}
				}
			}
			return default(T);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Send(methodName, false, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Send(methodName, true, value, options);
		}

		void Send(string methodName, bool hasValue, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in comps.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed)
				{
					received |= hasValue ? Engine.CallMessage(c, methodName, value) : Engine.CallMessage(c, methodName);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool fromRoot = name.StartsWith("/");
			foreach (GameObject g in Engine.objects)
			{
				if (!g.activeInHierarchy || g.name != parts[parts.Length - 1])
				{
					continue;
				}
				Transform t = g.transform;
				int i = parts.Length - 2;
				for (; i >= 0 && parts[i] != ""; i--)
				{
					t = t.parentT;
					if (t == null || t.name != parts[i])
					{
						break;
					}
				}
				if ((i < 0 || parts[i] == "") && t != null && (!fromRoot || t.parentT == null))
				{
					return g;
				}
			}
			return null;
		}

		/// <summary>
		/// An undefined tag simply finds nothing and gives null in this stub, unlike Unity, which
		/// throws a UnityException for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject g in Engine.objects)
			{
				if (g.activeInHierarchy && g.tag == tag)
				{
					return g;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject
		{
			get { return destroyed ? throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.") : go; }
		}

		public Transform transform
		{
			// A destroyed component still yields its object's transform here, whereas Unity throws
			// a MissingReferenceException on that access.
			get { return go?.transform; }
		}

		public override string name
		{
			get { return go != null ? go.name : base.name; }
			set
			{
				if (go != null)
				{
					go.name = value;
				}
			}
		}

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return go.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return go.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return go.GetComponentsInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return go.GetComponentsInChildren(type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return go.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
				{
					return;
				}
				enabledFlag = value;
				if (go != null && go.activeInHierarchy)
				{
					if (value)
					{
						Engine.Wake(this);
					}
					else
					{
						Engine.Sleep(this, false);
					}
				}
			}
		}

	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, onEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = Engine.Call(this, Engine.FindMethod(GetType(), methodName, value != null ? 1 : 0), value) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.StopCoroutines(this, co => co.root == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Engine.StopCoroutines(this, co => co == routine);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, co => co.method == methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, co => true);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
