// Stand-in for UnityEngine's ParticleSystem: play state on the simulated clock (no particles are simulated).
// A system plays from its creation (play on awake); a looping one stays alive until stopped.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing = true;
		float startTime = -1f;

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;

		float Elapsed
		{
			get
			{
				if (startTime < 0f)
				{
					startTime = Time.time;
				}
				return Time.time - startTime;
			}
		}

		public bool isPlaying { get { return playing && gameObject.activeInHierarchy && (loop || Elapsed < duration); } }

		public bool IsAlive(bool withChildren = true)
		{
			return playing && (loop || Elapsed < duration + startLifetime);
		}

		public void Play(bool withChildren = true)
		{
			if (!isPlaying)
			{
				playing = true;
				startTime = Time.time;
			}
		}

		public void Stop(bool withChildren = true)
		{
			playing = false;
		}

		public void Clear(bool withChildren = true) { }
	}
}
