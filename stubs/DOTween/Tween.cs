// Stand-in for DOTween (DG.Tweening) tweens: Tween/Tweener with the settings, callbacks and
// controls the project uses, run on the engine stand-in's simulated clock by DOTween's runner.
// Start values are taken when a tween starts (after its delay), as DOTween does.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public abstract class Tween
	{
		public object id;
		public object target;
		public TweenCallback onStart;
		public TweenCallback onComplete;
		internal float delay, duration;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal AnimationCurve curve;
		internal bool unscaled, active = true, playing = true, started, complete;
		internal Func<Action<float>> startup;
		internal TweenCallback delayedCall;
		Action<float> apply;
		float elapsedDelay, elapsed;

		internal void Advance(float dt)
		{
			if (!playing || complete)
			{
				return;
			}
			if (elapsedDelay < delay)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay)
				{
					return;
				}
				dt = elapsedDelay - delay;
			}
			if (!started)
			{
				Start();
				onStart?.Invoke();
				if (!active)
				{
					return;
				}
			}
			Goto(elapsed + dt);
		}

		void Start()
		{
			started = true;
			apply = startup?.Invoke();
		}

		void Goto(float to)
		{
			bool done = duration <= 0f || (loops >= 0 && to >= duration * loops);
			elapsed = done ? duration * loops : to;
			Apply();
			if (done)
			{
				complete = true;
				delayedCall?.Invoke();
				onComplete?.Invoke();
				this.Kill();
			}
		}

		void Apply()
		{
			float p = 1f;
			int loop = loops - 1;
			if (duration > 0f)
			{
				loop = (int)(elapsed / duration);
				p = (elapsed - loop * duration) / duration;
				if (loops >= 0 && loop >= loops)
				{
					loop = loops - 1;
					p = 1f;
				}
			}
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
			{
				p = 1f - p;
			}
			apply?.Invoke(curve != null ? curve.Evaluate(p) : Easing.Evaluate(ease, p));
		}

		public bool IsActive()
		{
			return active;
		}

		public bool IsPlaying()
		{
			return active && playing && !complete;
		}

		/// <summary>
		/// Returns nothing here, while DOTween's Pause is an extension method that returns the
		/// tween for chaining.
		/// </summary>
		public void Pause()
		{
			playing = false;
		}

		// Infinite loops are not completed, as in DOTween.
		public void Complete()
		{
			if (!active || complete || loops < 0)
			{
				return;
			}
			if (!started)
			{
				Start();
			}
			Goto(duration * loops);
		}

		public void Rewind(bool includeDelay = true)
		{
			if (!active)
			{
				return;
			}
			playing = false;
			complete = false;
			if (includeDelay)
			{
				elapsedDelay = 0f;
			}
			if (started)
			{
				elapsed = 0f;
				Apply();
			}
		}

		public void Restart(bool includeDelay = true)
		{
			Rewind(includeDelay);
			playing = active;
		}

		/// <summary>
		/// DOTween returns a YieldInstruction for use in a coroutine; here it is a plain object
		/// that only exposes isDone.
		/// </summary>
		public Wait WaitForCompletion()
		{
			return new Wait(this);
		}

		// Yield instruction: done once the tween completes or is killed.
		public class Wait
		{
			readonly Tween tween;

			internal Wait(Tween tween)
			{
				this.tween = tween;
			}

			public bool isDone
			{
				get { return !tween.active || tween.complete; }
			}
		}
	}

	public class Tweener : Tween
	{
	}

	// DOTween's controls are extension methods: on a null tween Kill does nothing.
	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null)
			{
				return;
			}
			if (complete && t.loops >= 0)
			{
				t.Complete();
			}
			t.active = false;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			t.curve = null;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
		{
			t.curve = curve;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			t.loops = loops < 0 ? -1 : Math.Max(1, loops);
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loopType = loopType;
			return t.SetLoops(loops);
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			t.id = id;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}
}
