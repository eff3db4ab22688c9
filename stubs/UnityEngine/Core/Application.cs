// Stand-in for UnityEngine's Application, RuntimePlatform, NetworkReachability, Time (the simulated clock),
// Debug (one line on standard output) and PlayerPrefs (a JSON file in Engine.DataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		static readonly List<string> screenshots = new List<string>();

		/// <summary>Set when the code called Quit.</summary>
		public static bool quitRequested;

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// Settable here, with Android as the default; in Unity it is read-only and reports the
		/// platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		public static string version { get; set; } = "1.0";

		public static bool isPlaying
		{
			get { return true; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static bool runInBackground { get; set; }

		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory(Engine.DataPath).FullName; }
		}

		public static string temporaryCachePath
		{
			get { return Directory.CreateDirectory(Path.Combine(Engine.DataPath, "Cache")).FullName; }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		public static void OpenURL(string url)
		{
			// Only writes the URL to the console; Unity hands it to the platform's browser or
			// handler.
			Console.WriteLine("OpenURL: " + url);
		}

		/// <summary>
		/// The app keeps running in this stub: the flag is set and PlayerPrefs are written, whereas
		/// a Unity player closes.
		/// </summary>
		public static void Quit()
		{
			quitRequested = true;
			PlayerPrefs.Save();
			Console.WriteLine("Application.Quit");
		}

		/// <summary>Nothing is drawn here, so the file written at the end of the frame is a blank screen-sized PNG.</summary>
		public static void CaptureScreenshot(string filename)
		{
			// On a phone the name is appended to the persistent data path, a leading "/" included.
			screenshots.Add(Path.Combine(persistentDataPath, filename.TrimStart('/')));
		}

		internal static void TakeScreenshots()
		{
			foreach (string path in screenshots)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
			}
			screenshots.Clear();
		}

		internal static void Clear()
		{
			screenshots.Clear();
			quitRequested = false;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
			runInBackground = false;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }

		public static float deltaTime
		{
			get { return unscaledDeltaTime * timeScale; }
		}

		public static float unscaledTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; } = 1f / 30f;

		public static int frameCount { get; private set; }

		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			time += step * timeScale;
		}

		internal static void Clear()
		{
			time = unscaledTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; }

		static void Write(string kind, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			// Line breaks become " | " so each message stays on one console line; Unity keeps
			// multi-line messages as they are.
			Console.WriteLine(kind + text.Replace("\r", "").Replace("\n", " | "));
		}

		public static void Log(object message)
		{
			Write("", message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		public static void LogException(Exception exception)
		{
			Write("Exception: ", exception);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write("", string.Format(format, args));
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write("Warning: ", string.Format(format, args));
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write("Error: ", string.Format(format, args));
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;
		static string file;

		static Dictionary<string, object> Data
		{
			get
			{
				string path = Path.Combine(Engine.DataPath, "PlayerPrefs.json");
				if (data == null || file != path)
				{
					file = path;
					data = new Dictionary<string, object>();
					if (File.Exists(path))
					{
						foreach (KeyValuePair<string, JsonNode> kv in JsonNode.Parse(File.ReadAllText(path)).AsObject())
						{
							JsonValue v = kv.Value.AsValue();
							// Only strings and ints are read back here, so a stored number that is
							// not a whole int throws; Unity PlayerPrefs also keeps floats.
							data[kv.Key] = v.TryGetValue(out string s) ? s : (object)v.GetValue<int>();
						}
					}
				}
				return data;
			}
		}

		public static bool HasKey(string key)
		{
			return Data.ContainsKey(key);
		}

		public static void SetInt(string key, int value)
		{
			Data[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Data[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static void DeleteAll()
		{
			Data.Clear();
		}

		public static void Save()
		{
			Write(Data);
		}

		static void Write(Dictionary<string, object> values)
		{
			var json = new JsonObject();
			foreach (KeyValuePair<string, object> kv in values)
			{
				json[kv.Key] = kv.Value is string s ? JsonValue.Create(s) : JsonValue.Create((int)kv.Value);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, json.ToJsonString());
		}

		internal static void Flush()
		{
			if (data != null)
			{
				Write(data);
			}
			data = null;
		}
	}
}
