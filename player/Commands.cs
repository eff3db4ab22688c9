// The player's commands: what a user does with the phone (taps, touches, camera, keys, gyroscope,
// pause, gallery, network) and `screen`, which prints what a display would show.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static class Commands
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	/// <summary>Runs one command line; false on quit.</summary>
	public static bool Run(string line)
	{
		string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#"))
		{
			return true;
		}
		switch (a[0])
		{
			case "wait":
				Engine.RunSeconds(float.Parse(a[1], Inv));
				break;
			case "tap":
				GameObject go = Find(a[1]);
				Console.WriteLine(go != null && UITap.Tap(go) ? "tapped " + a[1] : "nothing to tap at " + a[1]);
				Engine.Frame();
				break;
			case "type":
				go = Find(a[1]);
				Console.WriteLine(UITap.Type(go, string.Join(" ", a.Skip(2))) ? "typed into " + a[1] : "nothing to type into at " + a[1]);
				Engine.Frame();
				break;
			case "call":
				Call(a[1], a.Skip(2).ToArray());
				Engine.Frame();
				break;
			case "camera":
				if (a[1] == "none")
				{
					ARFeed.Lose();
				}
				else
				{
					var frame = new Texture2D(2, 2);
					frame.LoadImage(System.IO.File.ReadAllBytes(a[1]));
					WebCamTexture.CurrentImage = frame;
					ARFeed.SetFrame(frame, a.Length > 2 ? a[2] : null);
				}
				Engine.Frame();
				break;
			case "touch":
				var touches = new Touch[(a.Length - 1) / 3];
				for (int i = 0; i < touches.Length; i++)
				{
					touches[i] = new Touch { fingerId = i, position = new Vector2(float.Parse(a[3 * i + 1], Inv), float.Parse(a[3 * i + 2], Inv)), phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), a[3 * i + 3], true) };
				}
				Input.SetTouches(touches);
				Engine.Frame();
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
				Engine.Frame();
				Engine.Frame();
				break;
			case "gyro":
				Input.gyro.attitude = Quaternion.Euler(float.Parse(a[1], Inv), float.Parse(a[2], Inv), float.Parse(a[3], Inv));
				Engine.Frame();
				break;
			case "pause":
			case "resume":
				Engine.ApplicationPause(a[0] == "pause");
				Engine.Frame();
				break;
			case "pick":
				NativeToolkit.PickedImagePath = a[1];
				break;
			case "network":
				Application.internetReachability = a[1] == "wifi" ? NetworkReachability.ReachableViaLocalAreaNetwork : a[1] == "mobile" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.NotReachable;
				break;
			case "screen":
				Console.Write(Screen());
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + a[0]);
				break;
		}
		return true;
	}

	/// <summary>The active object at a hierarchy path ("Canvas/Main/Play"), as GameObject.Find sees it; a part
	/// "Name[n]" is the n-th (from 0) of the active siblings of that name.</summary>
	public static GameObject Find(string path)
	{
		int bracket = path.IndexOf('[');
		if (bracket < 0)
		{
			return GameObject.Find(path);
		}
		int slash = path.LastIndexOf('/', bracket);
		GameObject go = slash < 0 ? null : GameObject.Find(path.Substring(0, slash));
		if (slash >= 0 && go == null)
		{
			return null;
		}
		foreach (string part in path.Substring(slash + 1).Split('/'))
		{
			string[] named = part.TrimEnd(']').Split('[');
			var siblings = go != null ? go.transform.Cast<Transform>().Select(t => t.gameObject) : Engine.RootObjects();
			go = siblings.Where(g => g.activeInHierarchy && g.name == named[0]).ElementAtOrDefault(named.Length > 1 ? int.Parse(named[1]) : 0);
			if (go == null)
			{
				return null;
			}
		}
		return go;
	}

	/// <summary>Calls a public method on the live component of that type, as a button bound in the scene does.</summary>
	public static object Call(string target, params string[] args)
	{
		int dot = target.LastIndexOf('.');
		Type type = typeof(Director).Assembly.GetType(target.Substring(0, dot)) ?? Type.GetType(target.Substring(0, dot) + ", Stubs");
		MethodInfo m = type.GetMethods().First(x => x.Name == target.Substring(dot + 1) && x.GetParameters().Length == args.Length);
		object owner = m.IsStatic ? null : UnityEngine.Object.FindObjectOfType(type);
		object[] values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
		return m.Invoke(owner, values);
	}

	static object Convert(string s, Type t)
	{
		return t.IsEnum ? Enum.Parse(t, s, true) : System.Convert.ChangeType(s, t, Inv);
	}

	/// <summary>What a display would show: the active objects under the canvases, each with its
	/// text or image name, and the live 3D objects.</summary>
	public static string Screen()
	{
		var sb = new StringBuilder();
		foreach (GameObject root in Engine.RootObjects())
		{
			if (root.activeInHierarchy)
			{
				Print(root.transform, 0, root.GetComponentInChildren<Canvas>(true) != null, sb);
			}
		}
		return sb.ToString();
	}

	static void Print(Transform t, int depth, bool ui, StringBuilder sb)
	{
		if (!t.gameObject.activeSelf)
		{
			return;
		}
		string shown = "";
		Text text = t.GetComponent<Text>();
		Image image = t.GetComponent<Image>();
		Renderer renderer = t.GetComponent<Renderer>();
		if (text != null && text.enabled)
		{
			shown = " \"" + text.text + "\"";
		}
		else if (image != null && image.enabled && image.sprite != null)
		{
			shown = " [" + image.sprite.name + "]";
		}
		else if (renderer != null && renderer.enabled)
		{
			shown = " (3D)";
		}
		if (ui || shown.Length > 0 || depth == 0)
		{
			sb.Append(new string(' ', depth * 2)).Append(t.name).Append(shown).Append('\n');
		}
		foreach (Transform child in t)
		{
			Print(child, depth + 1, ui, sb);
		}
	}
}
