// Stand-in for UnityEngine's Resources, AssetBundle (with AssetBundleCreateRequest and AssetBundleRequest)
// and Caching.
// Assets are files under Engine.ResourcesPath: <path>.json is a prefab ({"name","active","tag","components":
// [{"type","fields"}],"children":[...]}; a Button's "onClick" field lists its persistent calls) or a
// ScriptableObject (its fields, "type" optional); .png/.jpg is a Texture2D or a Sprite; .txt/.json/.bytes
// asked as TextAsset is one. A .unity3d bundle holds one prefab.
// A loaded prefab is a template: inactive, outside the scene, cloned into it by Instantiate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			return Assets.Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Assets.Load(path, typeof(T)) as T;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = new List<T>();
			string dir = Path.Combine(Engine.ResourcesPath, path);
			if (Directory.Exists(dir))
			{
				var stems = new SortedSet<string>(StringComparer.Ordinal);
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					stems.Add(Path.ChangeExtension(Path.GetRelativePath(Engine.ResourcesPath, file), null).Replace('\\', '/'));
				}
				foreach (string stem in stems)
				{
					if (Assets.Load(stem, typeof(T)) is T asset)
					{
						list.Add(asset);
					}
				}
			}
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Frees nothing in this stub; in Unity it unloads the assets that nothing references
			// any more.
			return new AsyncOperation();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			// Only drops the object from the load cache, so it stays usable and the next Load
			// reads the file again; Unity unloads the asset from memory.
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(Assets.cache))
			{
				if (ReferenceEquals(kv.Value, assetToUnload))
				{
					Assets.cache.Remove(kv.Key);
				}
			}
		}
	}

	/// <summary>Unity's cache of downloaded bundles; nothing here downloads through it, so it stays empty.</summary>
	public static class Caching
	{
		public static int expirationDelay { get; set; } = 150 * 24 * 3600;

		public static long spaceOccupied
		{
			get { return 0L; }
		}

		public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;

		public static bool CleanCache()
		{
			return true;
		}
	}

	public sealed class AssetBundle : Object
	{
		internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
		string file;
		GameObject prefab;

		public static AssetBundle LoadFromFile(string path)
		{
			string full = Path.GetFullPath(path);
			if (loaded.Exists(b => b.file == full))
			{
				Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			if (!File.Exists(full))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			GameObject prefab;
			try
			{
				prefab = Assets.BuildPrefab(StandIn.Serialization.Parse(File.ReadAllText(full)), null);
			}
			catch (Exception e)
			{
				Debug.LogError("Failed to read data for the AssetBundle '" + path + "': " + e.Message);
				return null;
			}
			var bundle = new AssetBundle { file = full, prefab = prefab, name = Path.GetFileNameWithoutExtension(full) };
			loaded.Add(bundle);
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			// Loads at once and only hides the result until the request is done on the next frame;
			// Unity reads the bundle in the background.
			return new AssetBundleCreateRequest(LoadFromFile(path));
		}

		public Object LoadAsset(string name, Type type)
		{
			if (prefab == null || !string.Equals(prefab.name, name, StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				return prefab.GetComponent(type);
			}
			return type.IsInstanceOfType(prefab) ? prefab : null;
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			// Looks the asset up at once and hides it until the next frame; Unity loads it from
			// the bundle in the background.
			return new AssetBundleRequest(LoadAsset(name, typeof(Object)));
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			loaded.Remove(this);
			if (unloadAllLoadedObjects)
			{
				Engine.DestroyNow(prefab);
			}
			Engine.DestroyNow(this);
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		readonly AssetBundle bundle;

		internal AssetBundleCreateRequest(AssetBundle bundle)
		{
			this.bundle = bundle;
		}

		public AssetBundle assetBundle
		{
			get { return isDone ? bundle : null; }
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		readonly Object loadedAsset;

		internal AssetBundleRequest(Object asset)
		{
			loadedAsset = asset;
		}

		public Object asset
		{
			get { return isDone ? loadedAsset : null; }
		}
	}
}

namespace UnityEngine.StandIn
{
	internal static class Assets
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void Clear()
		{
			// The session ends: what it loaded is gone, as for a new start of the app.
			foreach (Object asset in cache.Values)
			{
				if (asset != null)
				{
					asset.destroyed = true;
				}
			}
			cache.Clear();
			AssetBundle.loaded.Clear();
		}

		/// <summary>Loads (once; cached by path and kind) the asset at a Resources path as the type asked.</summary>
		internal static Object Load(string path, Type type)
		{
			string stem = Path.Combine(Engine.ResourcesPath, path);
			string kind = type == typeof(TextAsset) ? "text" : type == typeof(Sprite) ? "sprite"
				: type == typeof(Texture) || type == typeof(Texture2D) ? "texture" : "asset";
			string key = kind + ":" + stem;
			if (!cache.TryGetValue(key, out Object asset) || asset == null)
			{
				asset = LoadFile(path, stem, kind, type, key);
				if (asset != null)
				{
					cache[key] = asset;
				}
			}
			if (asset is GameObject g && typeof(Component).IsAssignableFrom(type))
			{
				return g.GetComponent(type);
			}
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}

		static string Existing(string stem, params string[] extensions)
		{
			return Array.Find(Array.ConvertAll(extensions, e => stem + e), File.Exists);
		}

		static Object LoadFile(string path, string stem, string kind, Type type, string key)
		{
			string name = Path.GetFileName(stem);
			string image = Existing(stem, ".png", ".jpg", ".jpeg");
			string json = Existing(stem, ".json");
			if (kind == "sprite")
			{
				var tex = Load(path, typeof(Texture2D)) as Texture2D;
				if (tex == null)
				{
					return null;
				}
				Sprite sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				sprite.name = name;
				return sprite;
			}
			if (kind == "texture" || (type == typeof(Object) && json == null && image != null))
			{
				if (image == null)
				{
					return null;
				}
				var tex = new Texture2D(2, 2);
				tex.LoadImage(File.ReadAllBytes(image));
				tex.name = name;
				return tex;
			}
			string text = Existing(stem, ".txt", ".json", ".bytes", ".csv", ".xml");
			if (kind == "text" || (type == typeof(Object) && json == null))
			{
				if (text == null)
				{
					return null;
				}
				byte[] bytes = File.ReadAllBytes(text);
				return new TextAsset(Encoding.UTF8.GetString(bytes), bytes) { name = name };
			}
			if (json == null)
			{
				return null;
			}
			JsonObject obj = Serialization.Parse(File.ReadAllText(json));
			if (obj.ContainsKey("components") || obj.ContainsKey("children") || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = BuildPrefab(obj, key);
				prefab.name = (string)obj["name"] ?? name;
				return prefab;
			}
			Type soType = obj["type"] is JsonValue t && t.TryGetValue(out string typeName) ? Resolve(typeName) : null;
			if (soType == null && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(ScriptableObject))
			{
				soType = type;
			}
			if (soType == null || !typeof(ScriptableObject).IsAssignableFrom(soType))
			{
				return null;
			}
			var so = (ScriptableObject)Activator.CreateInstance(soType, true);
			so.name = name;
			cache[key] = so;
			Serialization.ReadInto(so, obj, true);
			Engine.CallMessage(so, "Awake");
			Engine.CallMessage(so, "OnEnable");
			return so;
		}

		static Type Resolve(string fullName)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(fullName);
				if (t != null)
				{
					return t;
				}
			}
			Debug.LogError("Type not found: " + fullName);
			return null;
		}

		/// <summary>Builds a prefab template from its JSON: objects and components first, then the fields (so
		/// that assets may refer back to it through the cache), then the serialized-field fill.</summary>
		internal static GameObject BuildPrefab(JsonObject obj, string cacheKey)
		{
			var fields = new List<KeyValuePair<object, JsonObject>>();
			GameObject root;
			Engine.templateDepth++;
			try
			{
				root = BuildNode(obj, null, fields);
			}
			finally
			{
				Engine.templateDepth--;
			}
			if (cacheKey != null)
			{
				cache[cacheKey] = root;
			}
			foreach (KeyValuePair<object, JsonObject> f in fields)
			{
				Serialization.ReadInto(f.Key, f.Value, true);
				// A button's persistent click bindings: {"target": a component type on its object, "method"}.
				if (f.Key is UI.Button button && f.Value["onClick"] is JsonArray calls)
				{
					foreach (JsonNode call in calls)
					{
						Component target = button.GetComponent(Resolve((string)call["target"]));
						button.onClick.AddListener((Events.UnityAction)Delegate.CreateDelegate(typeof(Events.UnityAction), target, (string)call["method"]));
					}
				}
			}
			Engine.FillSerializedFields(root);
			return root;
		}

		static GameObject BuildNode(JsonObject j, Transform parent, List<KeyValuePair<object, JsonObject>> fields)
		{
			var g = new GameObject((string)j["name"] ?? "GameObject");
			if (parent != null)
			{
				g.transform.SetParent(parent, false);
			}
			g.tag = (string)j["tag"] ?? g.tag;
			g.layer = (int?)j["layer"] ?? 0;
			g.activeFlag = (bool?)j["active"] ?? true;
			var claimed = new List<Component>();
			foreach (JsonNode node in j["components"] as JsonArray ?? new JsonArray())
			{
				Type t = Resolve((string)node["type"]);
				if (t == null)
				{
					continue;
				}
				Component c = g.comps.Find(x => x.GetType() == t && !claimed.Contains(x)) ?? g.AddComponent(t);
				if (c == null)
				{
					continue;
				}
				claimed.Add(c);
				if (node["fields"] is JsonObject fo)
				{
					fields.Add(new KeyValuePair<object, JsonObject>(c, fo));
				}
			}
			foreach (JsonNode child in j["children"] as JsonArray ?? new JsonArray())
			{
				BuildNode(child.AsObject(), g.transform, fields);
			}
			return g;
		}
	}
}
