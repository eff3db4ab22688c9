// Stand-in for UnityEngine.Object (names, instance ids, "destroyed equals null", Destroy, Instantiate,
// FindObjectOfType), ScriptableObject, TextAsset, UnityException, MissingReferenceException (which a
// destroyed GameObject's SetActive and a destroyed component's gameObject throw), HideFlags, SendMessageOptions
// and the inspector attributes.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string m_name = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return id;
		}

		internal Object CloneAsset()
		{
			var copy = (Object)MemberwiseClone();
			copy.id = ++nextId;
			copy.destroyed = false;
			return copy;
		}

		public override string ToString()
		{
			return destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
			{
				return false;
			}
			return Same(this, (Object)other);
		}

		public override int GetHashCode()
		{
			return id;
		}

		static bool Same(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object a, Object b)
		{
			return Same(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !Same(a, b);
		}

		public static implicit operator bool(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.QueueDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Engine.QueueDestroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.keep = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Clone(original);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			List<Object> found = Engine.FindAll(typeof(T), false, true);
			return found.Count > 0 ? (T)found[0] : null;
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = Engine.FindAll(type, false, true);
			return found.Count > 0 ? found[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.FindAll(typeof(T), false, false).ConvertAll(o => (T)o).ToArray();
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.CallMessage(so, "Awake");
			Engine.CallMessage(so, "OnEnable");
			return so;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(string text, byte[] bytes)
		{
			this.text = text;
			data = bytes;
		}

		public string text { get; }

		public byte[] bytes
		{
			get { return data; }
		}
	}

	public class UnityException : SystemException
	{
		public UnityException(string message) : base(message)
		{
		}
	}

	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Only three members exist here; Unity's HideFlags also names the single flags these values
	/// combine.
	/// </summary>
	[Flags]
	public enum HideFlags
	{
		None = 0,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		/// <summary>
		/// The header text is discarded; Unity's HeaderAttribute keeps it in a public header field.
		/// </summary>
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute()
		{
		}

		/// <summary>
		/// The height is discarded; Unity's SpaceAttribute keeps it in a public height field.
		/// </summary>
		public SpaceAttribute(float height)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		/// <summary>
		/// Both bounds are discarded, while Unity's RangeAttribute keeps them in public min and max
		/// fields.
		/// </summary>
		public RangeAttribute(float min, float max)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type[] types;

		public RequireComponent(Type requiredComponent)
		{
			types = new[] { requiredComponent };
		}

		/// <summary>
		/// Only one- and two-type forms exist here; Unity's RequireComponent also has a three-type
		/// constructor.
		/// </summary>
		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			types = new[] { requiredComponent, requiredComponent2 };
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
