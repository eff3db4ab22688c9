// Stand-in for UnityEngine's AudioSource and AudioClip: nothing sounds; a source plays its clip for the
// clip's length on the simulated (unscaled) clock.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		// A blank placeholder (a scene's unset clip): one second of silence.
		AudioClip() : this("", 44100, 1, 44100)
		{
		}

		AudioClip(string name, int lengthSamples, int channels, int frequency)
		{
			this.name = name;
			samples = lengthSamples;
			this.channels = channels;
			this.frequency = frequency;
			length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip(name, lengthSamples, channels, frequency);
		}
	}

	public class AudioSource : Behaviour
	{
		float start = float.PositiveInfinity;   // clock time the clip starts (after any delay)
		float pausedAt = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		static float Now { get { return Time.unscaledTime; } }

		public bool isPlaying
		{
			get
			{
				if (clip == null || pausedAt >= 0f || Now < start || !gameObject.activeInHierarchy)
				{
					return false;
				}
				return loop || Now < start + clip.length;
			}
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			start = Now + delay;
			pausedAt = -1f;
		}

		public void Stop()
		{
			start = float.PositiveInfinity;
			pausedAt = -1f;
		}

		public void Pause()
		{
			if (isPlaying)
			{
				pausedAt = Now;
			}
		}
	}
}
