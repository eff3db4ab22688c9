// Stand-in for UnityEngine's Screen and its enums: the phone's display as settings the player feeds
// (default 1080x1920 portrait). Turning between portrait and landscape swaps width and height.
namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static ScreenOrientation requested = ScreenOrientation.Portrait, shown = ScreenOrientation.Portrait;

		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 420f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;

		// The orientation shown: the one set, or under AutoRotation the device's when allowed.
		public static ScreenOrientation orientation
		{
			get
			{
				if (requested != ScreenOrientation.AutoRotation)
				{
					Show(requested);
				}
				else
				{
					switch (Input.deviceOrientation)
					{
						case DeviceOrientation.Portrait: if (autorotateToPortrait) { Show(ScreenOrientation.Portrait); } break;
						case DeviceOrientation.PortraitUpsideDown: if (autorotateToPortraitUpsideDown) { Show(ScreenOrientation.PortraitUpsideDown); } break;
						case DeviceOrientation.LandscapeLeft: if (autorotateToLandscapeLeft) { Show(ScreenOrientation.LandscapeLeft); } break;
						case DeviceOrientation.LandscapeRight: if (autorotateToLandscapeRight) { Show(ScreenOrientation.LandscapeRight); } break;
					}
				}
				return shown;
			}
			// Setting only records the request: width and height swap the next time orientation is
			// read, while in Unity setting it turns the screen itself.
			set { requested = value; }
		}

		static void Show(ScreenOrientation o)
		{
			shown = o;
			bool landscape = o == ScreenOrientation.LandscapeLeft || o == ScreenOrientation.LandscapeRight;
			if (landscape != (width > height) && width != height)
			{
				int w = width;
				width = height;
				height = w;
			}
		}
	}
}
