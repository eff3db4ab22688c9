// Stand-in for DOTween's static API (DG.Tweening DOTween, DOVirtual) and its update component:
// the runner is a MonoBehaviour on a hidden DontDestroyOnLoad GameObject, made again when destroyed
// (an engine reset drops the tweens with it). A tween whose target object is destroyed is killed;
// an error inside a tween kills that tween only (DOTween's safe mode).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static Core.DOTweenComponent runner;

		/// <summary>
		/// Returns nothing and takes no options here, unlike DOTween's Init, which accepts
		/// recycling, safe-mode and logging settings and returns an object for setting capacities.
		/// </summary>
		public static void Init()
		{
			EnsureRunner();
		}

		static void EnsureRunner()
		{
			if (runner == null)
			{
				tweens.Clear();
				var go = new GameObject("[DOTween]");
				go.hideFlags = HideFlags.HideAndDontSave;
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Core.DOTweenComponent>();
			}
		}

		internal static T Add<T>(T t) where T : Tween
		{
			EnsureRunner();
			tweens.Add(t);
			return t;
		}

		internal static void Clear()
		{
			tweens.Clear();
		}

		internal static void Step()
		{
			float dt = Time.deltaTime, udt = Time.unscaledDeltaTime;
			foreach (Tween t in tweens.ToArray())
			{
				try
				{
					if (t.active && t.target is UnityEngine.Object o && o == null)
					{
						t.Kill();
					}
					if (t.active)
					{
						t.Advance(t.unscaled ? udt : dt);
					}
				}
				catch (Exception e)
				{
					Debug.LogWarning("DOTween: a tween was killed after an error: " + e);
					t.Kill();
				}
			}
			tweens.RemoveAll(t => !t.active);
		}

		static bool Matches(Tween t, object targetOrId)
		{
			return t.active && targetOrId != null && (targetOrId.Equals(t.id) || targetOrId.Equals(t.target));
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (Matches(t, targetOrId))
				{
					t.Kill(complete);
					n++;
				}
			}
			return n;
		}

		public static bool IsTweening(object targetOrId)
		{
			return tweens.Exists(t => Matches(t, targetOrId));
		}

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			return Make<Tweener>(null, duration, () =>
			{
				float a = getter();
				return p => setter(a + (endValue - a) * p);
			});
		}

		public static Tweener To(Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration)
		{
			return Make<Tweener>(null, duration, () =>
			{
				Vector2 a = getter();
				return p => setter(a + (endValue - a) * p);
			});
		}

		internal static T Make<T>(object target, float duration, Func<Action<float>> startup) where T : Tween, new()
		{
			return Add(new T { target = target, duration = duration, startup = startup });
		}
	}

	public static class DOVirtual
	{
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			Tweener t = DOTween.Make<Tweener>(null, delay, null);
			t.unscaled = ignoreTimeScale;
			t.ease = Ease.Linear;
			t.delayedCall = callback;
			return t;
		}
	}
}

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Step();
		}

		void OnDestroy()
		{
			DOTween.Clear();
		}
	}
}
