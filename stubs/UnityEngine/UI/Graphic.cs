// Stand-in for Unity UI's graphics (UnityEngine.UI Graphic, MaskableGraphic, Image, RawImage, Text)
// and UnityEngine.CanvasRenderer: plain data; nothing is drawn. CrossFadeAlpha fades the
// CanvasRenderer's alpha over the simulated clock.
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class CanvasRenderer : Component
	{
		float alpha = 1f;

		public float GetAlpha()
		{
			return alpha;
		}

		public void SetAlpha(float alpha)
		{
			this.alpha = alpha;
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		/// <summary>
		/// Setting color here changes only the field; Unity's setter also marks the graphic's
		/// vertices for redraw.
		/// </summary>
		public Color color = Color.white;
		/// <summary>
		/// A plain field that stays null when unset; Unity's material getter falls back to the
		/// default material instead.
		/// </summary>
		public Material material;
		Coroutine fade;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer r = GetComponent<CanvasRenderer>();
				return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
			}
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			if (fade != null)
			{
				StopCoroutine(fade);
				fade = null;
			}
			if (duration <= 0f || !gameObject.activeInHierarchy)
			{
				canvasRenderer.SetAlpha(alpha);
				return;
			}
			fade = StartCoroutine(Fade(alpha, duration, ignoreTimeScale));
		}

		IEnumerator Fade(float alpha, float duration, bool ignoreTimeScale)
		{
			float from = canvasRenderer.GetAlpha();
			float elapsed = 0f;
			while (elapsed < duration)
			{
				elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				canvasRenderer.SetAlpha(from + (alpha - from) * Math.Min(1f, elapsed / duration));
				yield return null;
			}
			canvasRenderer.SetAlpha(alpha);
			fade = null;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public bool fillCenter = true;
		[SerializeField] float m_FillAmount = 1f;

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Math.Clamp(value, 0f, 1f); }
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
