// Stand-in for DOTween's Ease enum and its easing functions (the standard Penner formulas): each
// family's In curve, Out(t) = 1 - In(1 - t), InOut made of the two halves.
using System;

namespace DG.Tweening
{
	/// <summary>
	/// The enum ends at InOutBounce, without DOTween's Flash eases and its internal members.
	/// </summary>
	public enum Ease
	{
		Unset,
		Linear,
		InSine, OutSine, InOutSine,
		InQuad, OutQuad, InOutQuad,
		InCubic, OutCubic, InOutCubic,
		InQuart, OutQuart, InOutQuart,
		InQuint, OutQuint, InOutQuint,
		InExpo, OutExpo, InOutExpo,
		InCirc, OutCirc, InOutCirc,
		InElastic, OutElastic, InOutElastic,
		InBack, OutBack, InOutBack,
		InBounce, OutBounce, InOutBounce
	}

	static class Easing
	{
		internal static float Evaluate(Ease ease, float t)
		{
			if (ease == Ease.Unset)
			{
				ease = Ease.OutQuad;
			}
			if (ease == Ease.Linear)
			{
				return t;
			}
			int family = ((int)ease - 2) / 3, kind = ((int)ease - 2) % 3;
			if (kind == 0)
			{
				return In(family, t);
			}
			if (kind == 1)
			{
				return 1f - In(family, 1f - t);
			}
			// InOutBack here joins two InBack halves, while DOTween's scales the overshoot by
			// 1.525 for that ease, so DOTween's overshoots further.
			return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
		}

		static float In(int family, float t)
		{
			switch (family)
			{
				case 0: return 1f - MathF.Cos(t * MathF.PI / 2f);
				case 1: return t * t;
				case 2: return t * t * t;
				case 3: return t * t * t * t;
				case 4: return t * t * t * t * t;
				case 5: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
				case 6: return 1f - MathF.Sqrt(Math.Max(0f, 1f - t * t));
				case 7: return t <= 0f || t >= 1f ? t : -MathF.Pow(2f, 10f * t - 10f) * MathF.Sin((t * 10f - 10.75f) * 2f * MathF.PI / 3f);
				case 8: return 2.70158f * t * t * t - 1.70158f * t * t;
				default: return 1f - OutBounce(1f - t);
			}
		}

		static float OutBounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d)
			{
				return n * t * t;
			}
			if (t < 2f / d)
			{
				t -= 1.5f / d;
				return n * t * t + 0.75f;
			}
			if (t < 2.5f / d)
			{
				t -= 2.25f / d;
				return n * t * t + 0.9375f;
			}
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
