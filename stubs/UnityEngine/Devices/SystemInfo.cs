// Stand-in for UnityEngine's SystemInfo and Handheld: the phone's description as settable data; movies are logged.
namespace UnityEngine
{
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class SystemInfo
	{
		public static bool supportsGyroscope { get; set; } = true;
		public static string operatingSystem { get; set; } = "Android OS 10 / API-29";
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie " + path);
			return true;
		}
	}
}
