// Stand-ins for the Java classes the code reaches through AndroidJavaObject (names keep the Java
// method names): the Unity activity, the OpenGL video encoder (its clip is a file under
// persistentDataPath/Movies, exported to persistentDataPath/Gallery; no real encoding: the file
// lists the recording's settings and frame count), the share panel's printing (logs the file), and
// the gallery tools (copy the image into persistentDataPath/Gallery).
using System.IO;

namespace UnityEngine.StandIn.AndroidPlugins
{
	public class Activity
	{
	}

	public static class UnityPlayer
	{
		public static Activity currentActivity = new Activity();
	}

	public static class Gallery
	{
		public static string Add(string file)
		{
			string dir = Path.Combine(Application.persistentDataPath, "Gallery");
			Directory.CreateDirectory(dir);
			string copy = Path.Combine(dir, Path.GetFileName(file));
			File.Copy(file, copy, true);
			Debug.Log("Android: saved to the gallery " + copy);
			return copy;
		}
	}

	public class Capture
	{
		static readonly Capture instance = new Capture();

		int width, height, frameRate, kBitRate, frames;
		bool audio;
		string file, lastFile;

		public static Capture getInstance() { return instance; }

		public bool initCapture(object activity, int width, int height, int frameRate, int iFrame, int kBitRate)
		{
			this.width = width;
			this.height = height;
			this.frameRate = frameRate;
			this.kBitRate = kBitRate;
			return true;
		}

		public bool startCapture(string fileName, bool useAudio)
		{
			string dir = Path.Combine(Application.persistentDataPath, "Movies");
			Directory.CreateDirectory(dir);
			file = Path.Combine(dir, fileName + ".mp4");
			audio = useAudio;
			frames = 0;
			return true;
		}

		public bool postFrame(int texture)
		{
			frames++;
			return true;
		}

		public bool stopCapture()
		{
			if (file == null)
				return false;
			File.WriteAllText(file, string.Format("video {0}x{1} {2} fps {3} kbit/s audio {4}: {5} frames\n", width, height, frameRate, kBitRate, audio, frames));
			Debug.Log("Android: video written " + file);
			lastFile = file;
			file = null;
			return true;
		}

		public bool cancelCapture()
		{
			file = null;
			return true;
		}

		public bool removeLastCapture()
		{
			if (lastFile != null && File.Exists(lastFile))
				File.Delete(lastFile);
			lastFile = null;
			return true;
		}

		public void clearEglErrors()
		{
		}

		public bool initExport(object activity)
		{
			return true;
		}

		public bool moveVideoToCameraRoll(string fileName)
		{
			string path = Path.Combine(Application.persistentDataPath, "Movies", fileName + ".mp4");
			if (!File.Exists(path))
				return false;
			Gallery.Add(path);
			return true;
		}
	}

	public class SharePanel
	{
		public bool isPrintAvailable() { return true; }

		public void printImage(string imagePath)
		{
			Debug.Log("Android: print " + imagePath);
		}
	}

	public static class GalleryTools
	{
		public static void saveImageInGallery(string imagePath)
		{
			Gallery.Add(imagePath);
		}
	}
}
