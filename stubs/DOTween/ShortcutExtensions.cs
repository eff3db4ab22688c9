// Stand-in for DOTween's shortcut extensions (DOFade, DOColor, DOScale, DOMove..., DOAnchorPos...,
// DOLocalRotate, DOLocalPath, DOPunchScale, DOFillAmount) on the engine stand-in's components. Each
// takes its start value when the tween starts; the axis shortcuts change that axis only.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// This enum lacks DOTween's WorldAxisAdd and LocalAxisAdd modes, which add the given angles as
	/// a relative rotation.
	/// </summary>
	public enum RotateMode
	{
		Fast,
		FastBeyond360
	}

	public enum PathType
	{
		Linear,
		CatmullRom
	}

	public enum PathMode
	{
		Ignore,
		Full3D,
		TopDown2D,
		Sidescroller2D
	}

	public static class ShortcutExtensions
	{
		static Tweener F(object target, Func<float> get, Action<float> set, float end, float duration, bool snapping = false)
		{
			return DOTween.Make<Tweener>(target, duration, () =>
			{
				float a = get();
				return p =>
				{
					float v = a + (end - a) * p;
					set(snapping ? MathF.Round(v) : v);
				};
			});
		}

		static Tweener V3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping = false)
		{
			return DOTween.Make<Tweener>(target, duration, () =>
			{
				Vector3 a = get();
				return p =>
				{
					Vector3 v = a + (end - a) * p;
					set(snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v);
				};
			});
		}

		static Tweener V2(object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration, bool snapping)
		{
			return DOTween.Make<Tweener>(target, duration, () =>
			{
				Vector2 a = get();
				return p =>
				{
					Vector2 v = a + (end - a) * p;
					set(snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v);
				};
			});
		}

		static Tweener C(object target, Func<Color> get, Action<Color> set, Color end, float duration)
		{
			return DOTween.Make<Tweener>(target, duration, () =>
			{
				Color a = get();
				return p => set(new Color(a.r + (end.r - a.r) * p, a.g + (end.g - a.g) * p, a.b + (end.b - a.b) * p, a.a + (end.a - a.a) * p));
			});
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return F(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return F(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return F(target, () => target.alpha, a => target.alpha = a, endValue, duration);
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			return F(target, () => target.volume, v => target.volume = v, endValue, duration);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return C(target, () => target.color, c => target.color = c, endValue, duration);
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return F(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return V3(target, () => target.position, v => target.position = v, endValue, duration, snapping);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return F(target, () => target.position.x, x => { Vector3 v = target.position; v.x = x; target.position = v; }, endValue, duration, snapping);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return F(target, () => target.localPosition.x, x => { Vector3 v = target.localPosition; v.x = x; target.localPosition = v; }, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return F(target, () => target.localPosition.y, y => { Vector3 v = target.localPosition; v.y = y; target.localPosition = v; }, endValue, duration, snapping);
		}

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return V2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return F(target, () => target.anchoredPosition.x, x => { Vector2 v = target.anchoredPosition; v.x = x; target.anchoredPosition = v; }, endValue, duration, snapping);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return F(target, () => target.anchoredPosition.y, y => { Vector2 v = target.anchoredPosition; v.y = y; target.anchoredPosition = v; }, endValue, duration, snapping);
		}

		public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return V2(target, () => target.anchorMin, v => target.anchorMin = v, endValue, duration, snapping);
		}

		public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return V2(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration, snapping);
		}

		// Fast turns each axis the short way; FastBeyond360 goes the whole way to the given angles.
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return DOTween.Make<Tweener>(target, duration, () =>
			{
				Vector3 a = target.localEulerAngles, d = endValue - a;
				if (mode == RotateMode.Fast)
				{
					d = new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
				}
				return p => target.localEulerAngles = a + d * p;
			});
		}

		static float Wrap(float angle)
		{
			angle %= 360f;
			return angle > 180f ? angle - 360f : angle < -180f ? angle + 360f : angle;
		}

		// Goes back and forth around the start scale, vibrato times, dying out at the end.
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return DOTween.Make<Tweener>(target, duration, () =>
			{
				Vector3 a = target.localScale;
				return p =>
				{
					float s = MathF.Sin(p * MathF.PI * vibrato) * (1f - p);
					target.localScale = a + punch * (s < 0f ? s * elasticity : s);
				};
			});
		}

		// Moves from the current local position through the waypoints at an even speed along the
		// straight legs (CatmullRom curves through them).
		public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// resolution, pathMode and gizmoColor are ignored here. CatmullRom is also timed by
			// the straight-leg lengths, so it speeds up and slows down along curves, while DOTween
			// measures the curved path itself, to the given resolution, to keep the speed even.
			return DOTween.Make<Tweener>(target, duration, () =>
			{
				var pts = new Vector3[path.Length + 1];
				pts[0] = target.localPosition;
				Array.Copy(path, 0, pts, 1, path.Length);
				var lengths = new float[pts.Length];
				for (int i = 1; i < pts.Length; i++)
				{
					lengths[i] = lengths[i - 1] + (pts[i] - pts[i - 1]).magnitude;
				}
				return p =>
				{
					float at = Math.Clamp(p, 0f, 1f) * lengths[pts.Length - 1];
					int i = 1;
					while (i < pts.Length - 1 && lengths[i] < at)
					{
						i++;
					}
					if (pts.Length < 2)
					{
						return;
					}
					float leg = lengths[i] - lengths[i - 1], t = leg > 0f ? (at - lengths[i - 1]) / leg : 1f;
					Vector3 p1 = pts[i - 1], p2 = pts[i];
					if (pathType == PathType.Linear)
					{
						target.localPosition = p1 + (p2 - p1) * t;
						return;
					}
					Vector3 p0 = pts[Math.Max(i - 2, 0)], p3 = pts[Math.Min(i + 1, pts.Length - 1)];
					target.localPosition = (p1 * 2f + (p2 - p0) * t + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (t * t) + (p1 * 3f - p0 - p2 * 3f + p3) * (t * t * t)) * 0.5f;
				};
			});
		}
	}
}
