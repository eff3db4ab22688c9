// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (JNI bridge): a Java class named by
// string is one of the C# stand-ins in AndroidPlugins.cs; Call/CallStatic/GetStatic reach the member
// of that name through reflection. A class that is not there throws, as on a device without it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn.AndroidPlugins;

namespace UnityEngine
{
	/// <summary>
	/// Picks a method by name and argument count only. An AndroidJavaObject argument is passed as
	/// the object it wraps. A result requested as AndroidJavaObject is wrapped with the returned
	/// object's own type.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>
		{
			{ "com.unity3d.player.UnityPlayer", typeof(UnityPlayer) },
			{ "com.moback.openGLCapture.Capture", typeof(Capture) },
			{ "com.galdarix.daqrishare.GaldarixSharePanel", typeof(SharePanel) },
			{ "com.galdarix.daqritools.GaldarixTools", typeof(GalleryTools) },
		};

		readonly Type type;
		readonly object instance;

		AndroidJavaObject(Type type, object instance)
		{
			this.type = type;
			this.instance = instance;
		}

		protected AndroidJavaObject(string className, bool classOnly)
		{
			if (!classes.TryGetValue(className, out type))
				throw new Exception("java.lang.ClassNotFoundException: " + className);
		}

		public AndroidJavaObject(string className, params object[] args) : this(className, true)
		{
			instance = Activator.CreateInstance(type, args);
		}

		public void Call(string methodName, params object[] args) { Invoke(instance, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(instance, methodName, args)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(null, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(null, methodName, args)); }

		public T GetStatic<T>(string fieldName)
		{
			var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
			if (field == null)
				throw new Exception("java.lang.NoSuchFieldError: " + fieldName);
			return Wrap<T>(field.GetValue(null));
		}

		object Invoke(object target, string methodName, object[] args)
		{
			args = args.Select(a => a is AndroidJavaObject o ? o.instance : a).ToArray();
			var method = type.GetMethods(BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance))
				.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			if (method == null)
				throw new Exception("java.lang.NoSuchMethodError: " + methodName);
			return method.Invoke(target, args);
		}

		static T Wrap<T>(object value)
		{
			if (typeof(T) == typeof(AndroidJavaObject) && value != null)
				return (T)(object)new AndroidJavaObject(value.GetType(), value);
			return (T)value;
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, where Dispose releases the underlying Java
		/// object reference.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true)
		{
		}
	}
}
