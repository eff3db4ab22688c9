// Stand-in for the Unity engine's player loop, as the host API that the player and the tests drive:
// object registry, lifecycle messages by reflection, the frame loop on a simulated clock, coroutines,
// Invoke timers, end-of-frame Destroy, scene loading and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		/// <summary>
		/// Every frame advances the clock by this fixed 1/30 s, unlike Unity, whose frame time
		/// varies with the work of each frame.
		/// </summary>
		const float Step = 1f / 30f;
		static string dataPath, resourcesPath;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static int templateDepth, deferDepth;
		internal static Scene activeScene;
		static readonly List<Component> pending = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static string sceneToLoad;
		static bool inFrame;

		class InvokeTimer
		{
			public MonoBehaviour owner;
			public string method;
			public float time, repeat;
			public bool done;
		}

		/// <summary>persistentDataPath and the PlayerPrefs folder: env GAME_DATA_DIR, else "UserData" in the cwd.</summary>
		public static string DataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				return dataPath ?? (string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "UserData") : env);
			}
			set { dataPath = value; }
		}

		/// <summary>The folder that Resources.Load reads.</summary>
		public static string ResourcesPath
		{
			get { return resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { resourcesPath = value; }
		}

		/// <summary>Ends the session as the app's end would (PlayerPrefs are written) and clears every object,
		/// scene, timer, cache and static subscription of the engine stand-in.</summary>
		public static void Reset()
		{
			PlayerPrefs.Flush();
			// What the teardown itself makes (a tween runner woken by an OnDisable) goes too.
			for (int pass = 0; pass < 3 && objects.Exists(g => !g.destroyed); pass++)
			{
				foreach (GameObject g in objects.ToArray())
				{
					if (!g.destroyed && g.transform.parentT == null)
					{
						DestroyNow(g);
					}
				}
			}
			objects.Clear();
			components.Clear();
			pending.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			sceneToLoad = null;
			activeScene = default(Scene);
			templateDepth = deferDepth = 0;
			inFrame = false;
			SceneManager.Clear();
			Time.Clear();
			Application.Clear();
			Assets.Clear();
			ResetAppStatics();
		}

		/// <summary>The app's own statics (in the assemblies that use the engine, tests aside) start again as a new
		/// run of the app has them: emptied, then set by their type's static initializer.</summary>
		static void ResetAppStatics()
		{
			string engine = typeof(Engine).Assembly.GetName().Name;
			bool dataFolder = Directory.Exists(DataPath);
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				AssemblyName[] refs = a.IsDynamic ? new AssemblyName[0] : a.GetReferencedAssemblies();
				if (!Array.Exists(refs, r => r.Name == engine) || Array.Exists(refs, r => r.Name.StartsWith("xunit")))
				{
					continue;
				}
				foreach (Type t in a.GetTypes())
				{
					if (t.ContainsGenericParameters || t.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
					{
						continue;
					}
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsLiteral && !f.IsInitOnly)
						{
							f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
						}
					}
					if (t.TypeInitializer != null)
					{
						// Reflection runs a type initializer once only; a call to its code runs it again.
						var run = new System.Reflection.Emit.DynamicMethod("cctor", typeof(void), Type.EmptyTypes, t.Module, true);
						System.Reflection.Emit.ILGenerator il = run.GetILGenerator();
						il.Emit(System.Reflection.Emit.OpCodes.Ldc_I8, t.TypeInitializer.MethodHandle.GetFunctionPointer().ToInt64());
						il.Emit(System.Reflection.Emit.OpCodes.Conv_I);
						il.EmitCalli(System.Reflection.Emit.OpCodes.Calli, CallingConventions.Standard, typeof(void), Type.EmptyTypes, null);
						il.Emit(System.Reflection.Emit.OpCodes.Ret);
						try
						{
							((Action)run.CreateDelegate(typeof(Action)))();
						}
						catch (Exception e)
						{
							Debug.LogException(e);
						}
					}
				}
			}
			// An initializer asking for persistentDataPath makes the data folder: one the session had not is left as it was.
			if (!dataFolder && Directory.Exists(DataPath) && Directory.GetFileSystemEntries(DataPath).Length == 0)
			{
				Directory.Delete(DataPath);
			}
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static void LoadFirstScene(string name)
		{
			LoadNow(name);
		}

		/// <summary>One frame: pending scene load, Start, Update, coroutines, Invoke timers, LateUpdate,
		/// end-of-frame coroutines and screenshots, then the pending Destroy calls.</summary>
		public static void Frame()
		{
			inFrame = true;
			try
			{
				if (sceneToLoad != null)
				{
					string name = sceneToLoad;
					sceneToLoad = null;
					LoadNow(name);
				}
				Time.Advance(Step);
				for (int i = 0; i < components.Count; i++)
				{
					if (components[i] is MonoBehaviour mb && !mb.started && Ready(mb))
					{
						mb.started = true;
						if (Call(mb, FindMethod(mb.GetType(), "Start", 0)) is IEnumerator routine)
						{
							StartCoroutine(mb, routine, null);
						}
					}
				}
				RunAll("Update");
				RunCoroutines(false);
				RunInvokes();
				RunAll("LateUpdate");
				Camera.UpdateVisibility();
				Camera.RaiseRenderCallbacks();
				RunCoroutines(true);
				Application.TakeScreenshots();
				RunDestroys();
				objects.RemoveAll(g => g.destroyed);
				components.RemoveAll(c => c.destroyed);
			}
			finally
			{
				inFrame = false;
			}
		}

		public static void RunSeconds(float seconds)
		{
			int n = (int)Math.Round(seconds / Step);
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			int n = (int)Math.Ceiling(maxSeconds / Step);
			for (int i = 0; i < n; i++)
			{
				if (condition())
				{
					return true;
				}
				Frame();
			}
			return condition();
		}

		/// <summary>Fills the serialized fields still null on every component under root, as a scene would
		/// have them (see DESIGN.md); Awake/OnEnable of the objects it creates run after the filling.</summary>
		public static void FillSerializedFields(GameObject root)
		{
			deferDepth++;
			try
			{
				Serialization.FillTree(root);
			}
			finally
			{
				deferDepth--;
			}
			if (deferDepth == 0)
			{
				FlushPending();
			}
		}

		/// <summary>The app goes to the background (true) or comes back (false): OnApplicationFocus and
		/// OnApplicationPause on every active MonoBehaviour, in Unity's order.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (string message in paused ? new[] { "OnApplicationFocus", "OnApplicationPause" } : new[] { "OnApplicationPause", "OnApplicationFocus" })
			{
				foreach (Component c in components.ToArray())
				{
					if (c is MonoBehaviour mb && !mb.destroyed && mb.go.activeInHierarchy)
					{
						CallMessage(mb, message, message == "OnApplicationPause" ? paused : !paused);
					}
				}
			}
		}

		/// <summary>The live root GameObjects of the scene (DontDestroyOnLoad ones included), in creation order.</summary>
		public static List<GameObject> RootObjects()
		{
			return objects.FindAll(g => !g.destroyed && g.transform.parentT == null);
		}

		internal static void AddLive(GameObject g)
		{
			g.live = true;
			objects.Add(g);
			components.Add(g.transform);
		}

		static bool Ready(MonoBehaviour mb)
		{
			return mb.awoken && mb.enabledFlag && !mb.destroyed && mb.go.activeInHierarchy;
		}

		static void RunAll(string message)
		{
			for (int i = 0; i < components.Count; i++)
			{
				if (components[i] is MonoBehaviour mb && mb.started)
				{
					MethodInfo m = FindMethod(mb.GetType(), message, 0);
					if (m != null && Ready(mb))
					{
						Call(mb, m);
					}
				}
			}
		}

		// ---- lifecycle ----

		internal static void Wake(Component c)
		{
			if (deferDepth > 0)
			{
				pending.Add(c);
				return;
			}
			if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.go.activeInHierarchy)
			{
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				CallMessage(mb, "Awake");
				if (mb.destroyed || !mb.go.activeInHierarchy)
				{
					return;
				}
			}
			if (mb.enabledFlag && !mb.onEnableCalled)
			{
				mb.onEnableCalled = true;
				CallMessage(mb, "OnEnable");
			}
		}

		internal static void Sleep(Component c, bool stopCoroutines)
		{
			if (!(c is MonoBehaviour mb))
			{
				return;
			}
			if (stopCoroutines)
			{
				StopCoroutines(mb, co => true);
			}
			if (mb.onEnableCalled)
			{
				mb.onEnableCalled = false;
				CallMessage(mb, "OnDisable");
			}
		}

		static void FlushPending()
		{
			while (pending.Count > 0)
			{
				Component[] list = pending.ToArray();
				pending.Clear();
				foreach (Component c in list)
				{
					Wake(c);
				}
			}
		}

		internal static void ActiveChanged(GameObject g, bool was)
		{
			if (g.activeInHierarchy != was)
			{
				Walk(g, !was);
			}
		}

		static void Walk(GameObject g, bool on)
		{
			foreach (Component c in g.comps.ToArray())
			{
				if (on)
				{
					Wake(c);
				}
				else
				{
					Sleep(c, true);
				}
			}
			foreach (Transform k in g.transform.kids.ToArray())
			{
				if (k.go.activeFlag)
				{
					Walk(k.go, on);
				}
			}
		}

		static void Gather(GameObject g, List<GameObject> into)
		{
			into.Add(g);
			foreach (Transform k in g.transform.kids)
			{
				Gather(k.go, into);
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (obj != null)
			{
				destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			}
		}

		static void RunDestroys()
		{
			var later = new List<KeyValuePair<Object, float>>();
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				if (destroyQueue[i].Value <= Time.time)
				{
					DestroyNow(destroyQueue[i].Key);
				}
				else
				{
					later.Add(destroyQueue[i]);
				}
			}
			destroyQueue.Clear();
			destroyQueue.AddRange(later);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			if (obj is GameObject g)
			{
				if (g.activeInHierarchy)
				{
					Walk(g, false);
				}
				var all = new List<GameObject>();
				Gather(g, all);
				foreach (GameObject x in all)
				{
					foreach (Component c in x.comps.ToArray())
					{
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
						{
							CallMessage(mb, "OnDestroy");
						}
					}
				}
				g.transform.parentT?.kids.Remove(g.transform);
				foreach (GameObject x in all)
				{
					x.destroyed = true;
					x.comps.ForEach(c => c.destroyed = true);
				}
			}
			else if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			}
			else if (obj is Component c)
			{
				if (c.go.activeInHierarchy)
				{
					Sleep(c, true);
				}
				if (c is MonoBehaviour mb && mb.awoken)
				{
					CallMessage(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.go.comps.Remove(c);
			}
			else
			{
				if (obj is ScriptableObject)
				{
					CallMessage(obj, "OnDisable");
					CallMessage(obj, "OnDestroy");
				}
				obj.destroyed = true;
			}
		}

		// ---- reflection ----

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			if (methods.TryGetValue((type, name, argc), out MethodInfo found))
			{
				return found;
			}
			MethodInfo any = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
					{
						continue;
					}
					int n = m.GetParameters().Length;
					if (n == argc)
					{
						found = m;
						break;
					}
					if (n == 0 && any == null)
					{
						any = m;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			found = found ?? any;
			methods[(type, name, argc)] = found;
			return found;
		}

		/// <summary>Invokes m on target, logging what it throws as Unity does.</summary>
		internal static object Call(object target, MethodInfo m, object arg = null)
		{
			if (m == null)
			{
				return null;
			}
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		/// <summary>Calls a parameterless message by name (any access level); false when target has none.</summary>
		internal static bool CallMessage(object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			Call(target, m);
			return m != null;
		}

		/// <summary>Calls a message with one argument (or without, if the method takes none).</summary>
		internal static bool CallMessage(object target, string name, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 1);
			Call(target, m, arg);
			return m != null;
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (!mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, root = routine, method = method };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in coroutines)
			{
				if (co.owner == mb && which(co))
				{
					co.done = true;
				}
			}
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator e = co.stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
					co.done = true;
					return;
				}
				if (co.done)
				{
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					co.done = co.stack.Count == 0;
					continue;
				}
				object y = e.Current;
				co.until = null;
				co.atEndOfFrame = false;
				// A yield made between frames (a tap, a call) belongs to the coming frame: it resumes the one after.
				co.readyFrame = Time.frameCount + (inFrame ? 1 : 2);
				switch (y)
				{
					case WaitForEndOfFrame _:
						co.atEndOfFrame = true;
						co.readyFrame = inFrame ? Time.frameCount : Time.frameCount + 1;
						return;
					case WaitForSeconds w:
						float end = Time.time + w.seconds;
						co.until = () => Time.time >= end;
						return;
					case Coroutine other:
						co.until = () => other.done;
						return;
					case CustomYieldInstruction custom:
						co.until = () => !custom.keepWaiting;
						return;
					case AsyncOperation op:
						co.until = () => op.isDone;
						return;
					case IEnumerator inner:
						co.stack.Push(inner);
						continue;
					case null:
						return;
				}
				// Any other yielded object is waited on through a public bool isDone when it has
				// one, else resumed on the next frame; in Unity an object of an unknown type only
				// waits one frame.
				PropertyInfo isDone = y.GetType().GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
				if (isDone != null && isDone.PropertyType == typeof(bool))
				{
					co.until = () => (bool)isDone.GetValue(y);
				}
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.atEndOfFrame != endOfFrame || Time.frameCount < co.readyFrame)
				{
					continue;
				}
				if (co.owner == null || !co.owner.go.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				try
				{
					if (co.until != null && !co.until())
					{
						continue;
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					continue;
				}
				Advance(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
		{
			invokes.Add(new InvokeTimer { owner = mb, method = method, time = Time.time + delay, repeat = repeat });
		}

		static void RunInvokes()
		{
			foreach (InvokeTimer iv in invokes.ToArray())
			{
				if (iv.owner == null)
				{
					iv.done = true;
				}
				if (iv.done || Time.time < iv.time)
				{
					continue;
				}
				iv.done = iv.repeat <= 0f;
				iv.time += iv.repeat;
				if (!CallMessage(iv.owner, iv.method))
				{
					Debug.LogError("Trying to Invoke method: " + iv.owner.GetType().Name + "." + iv.method + " couldn't be called.");
				}
			}
			invokes.RemoveAll(iv => iv.done);
		}

		// ---- scenes ----

		internal static void RequestScene(string name)
		{
			sceneToLoad = name;
		}

		static void LoadNow(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			foreach (GameObject g in objects.ToArray())
			{
				if (!g.destroyed && g.transform.parentT == null && !g.keep && (g.hideFlags & HideFlags.DontSave) == 0)
				{
					DestroyNow(g);
				}
			}
			activeScene = new Scene(name);
			deferDepth++;
			try
			{
				scenes[index].Value();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				deferDepth--;
			}
			FlushPending();
			SceneManager.RaiseLoaded(activeScene);
		}

		// ---- find and clone ----

		internal static List<Object> FindAll(Type type, bool includeInactive, bool firstOnly)
		{
			var list = new List<Object>();
			if (type == typeof(GameObject))
			{
				list.AddRange(objects.FindAll(g => !g.destroyed && (includeInactive || g.activeInHierarchy)));
			}
			else
			{
				foreach (Component c in components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || c.go.activeInHierarchy))
					{
						list.Add(c);
					}
				}
			}
			if (firstOnly && list.Count > 1)
			{
				list.RemoveRange(1, list.Count - 1);
			}
			return list;
		}

		internal static Object Clone(Object original)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root;
			templateDepth++;
			try
			{
				root = CloneTree(source, null, map);
			}
			finally
			{
				templateDepth--;
			}
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					Serialization.CopyFields(c, pair.Value, map);
				}
			}
			root.name = source.name + "(Clone)";
			GoLive(root);
			if (root.activeInHierarchy)
			{
				Walk(root, true);
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeFlag = source.activeFlag };
			map[source] = g;
			map[source.transform] = g.transform;
			g.transform.CopyFrom(source.transform);
			if (parent != null)
			{
				g.transform.parentT = parent;
				parent.kids.Add(g.transform);
			}
			foreach (Component c in source.comps)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				if (c is Behaviour b)
				{
					((Behaviour)n).enabledFlag = b.enabledFlag;
				}
				g.comps.Add(n);
				map[c] = n;
			}
			foreach (Transform k in source.transform.kids)
			{
				CloneTree(k.go, g.transform, map);
			}
			return g;
		}

		static void GoLive(GameObject g)
		{
			g.live = true;
			objects.Add(g);
			components.AddRange(g.comps);
			foreach (Transform k in g.transform.kids)
			{
				GoLive(k.go);
			}
		}
	}
}
