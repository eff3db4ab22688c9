// Stand-ins for Unity Standard Assets' camera image effects that src switches on and off: plain
// components (nothing is drawn here, so they hold no settings and change no image).
namespace UnityStandardAssets.ImageEffects
{
	public class Grayscale : UnityEngine.MonoBehaviour { }
	public class SepiaTone : UnityEngine.MonoBehaviour { }
	public class MotionBlur : UnityEngine.MonoBehaviour { }
	public class NoiseAndGrain : UnityEngine.MonoBehaviour { }
	public class VignetteAndChromaticAberration : UnityEngine.MonoBehaviour { }
	public class Fisheye : UnityEngine.MonoBehaviour { }
	public class EdgeDetection : UnityEngine.MonoBehaviour { }
}
