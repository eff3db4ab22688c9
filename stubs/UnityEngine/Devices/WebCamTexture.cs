// Stand-in for UnityEngine's WebCamTexture and WebCamDevice: the phone has a back and a front camera;
// a playing webcam texture shows the camera image the player feeds (WebCamTexture.CurrentImage).
namespace UnityEngine
{
	public struct WebCamDevice
	{
		public string name { get; internal set; }
		public bool isFrontFacing { get; internal set; }
	}

	public class WebCamTexture : Texture
	{
		// Host: the image the phone's cameras see now.
		public static Texture2D CurrentImage { get; set; }

		public static WebCamDevice[] devices
		{
			get { return new[] { new WebCamDevice { name = "Camera 0" }, new WebCamDevice { name = "Camera 1", isFrontFacing = true } }; }
		}

		public string deviceName { get; set; }
		public bool isPlaying { get; private set; }
		public bool didUpdateThisFrame { get { return isPlaying && CurrentImage != null; } }

		public WebCamTexture() : this(devices[0].name)
		{
		}

		public WebCamTexture(string deviceName)
		{
			this.deviceName = deviceName;
		}

		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }

		// 16x16 until the camera has an image, as Unity reports before the first frame.
		public override int width { get { return CurrentImage != null ? CurrentImage.w : 16; } set { } }
		public override int height { get { return CurrentImage != null ? CurrentImage.h : 16; } set { } }
		internal override Color32[] Pixels { get { return CurrentImage != null ? CurrentImage.pixels : pixels; } }
		internal override int PixelsWidth { get { return CurrentImage != null ? CurrentImage.w : 0; } }
		internal override int PixelsHeight { get { return CurrentImage != null ? CurrentImage.h : 0; } }
	}
}
