/*
 * Keeps the particle effects available to the player and classifies scanned colours. Initialize
 * builds the particle list from the core effects, marked non-premium, non-exclusive and with an
 * empty BookId, followed by each loaded book's effects. It also recomputes each recognizable
 * colour's MainColor. GetRecognizableColor rejects dark or greyish colours and returns the first
 * range whose hue interval contains the colour. CompareColor matches two colours by hue distance
 * within hueTolerance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RecognizableColor
{
	public string ColorId;

	public Color32 MainColor;

	public Color32 StartRangeColor;

	public Color32 FinishRangeColor;
}
public class ColorParticlesDatabase : ScriptableObject
{
	[Header("Core application particles. Will be available for every book")]
	[SerializeField]
	private List<ParticleEffectDefinition> coreParticles;

	private List<ParticleEffectDefinition> particles;

	[SerializeField]
	private float hueTolerance = 15f;

	[SerializeField]
	private float saturationMin = 1f;

	[SerializeField]
	private float brightnessMin = 1f;

	[Header("Colors recognizable in the scanning process")]
	[SerializeField]
	private List<RecognizableColor> recognizableColors = new List<RecognizableColor>();

	public List<ParticleEffectDefinition> Particles
	{
		get
		{
			return particles;
		}
	}

	public List<RecognizableColor> RecognizableColors
	{
		get
		{
			return recognizableColors;
		}
	}

	public void Initialize()
	{
		// particles stays null until this runs, and Particles and FindColorParticle depend on it.
		particles = new List<ParticleEffectDefinition>();
		particles.AddRange(coreParticles);
		for (int i = 0; i < coreParticles.Count; i++)
		{
			ParticleEffectDefinition particleEffectDefinition = coreParticles[i];
			particleEffectDefinition.BookId = string.Empty;
			particleEffectDefinition.IsBookExclusive = false;
			particleEffectDefinition.IsPremium = false;
		}
		for (int j = 0; j < Director.Instance.ColorBooksDatabase.ColorBooks.Count; j++)
		{
			particles.AddRange(Director.Instance.ColorBooksDatabase.ColorBooks[j].BookParticleEffects);
		}
		for (int k = 0; k < recognizableColors.Count; k++)
		{
			RecognizableColor recognizableColor = recognizableColors[k];
			// Overwrites any serialized MainColor with HSBColor.Lerp of the range's two ends at
			// 0.5.
			recognizableColor.MainColor = HSBColor.Lerp(HSBColor.FromColor(recognizableColor.StartRangeColor), HSBColor.FromColor(recognizableColor.FinishRangeColor), 0.5f).ToColor();
		}
	}

	public ParticleEffectDefinition FindColorParticle(string colorParticleId)
	{
		return particles.Find((ParticleEffectDefinition c) => c.EffectParticleId == colorParticleId);
	}

	public RecognizableColor GetRecognizableColor(Color32 color)
	{
		HSBColor hsbColor = HSBColor.FromColor(color);
		float saturation = hsbColor.s * 100f;
		float brightness = hsbColor.b * 100f;
		// Saturation and brightness are scaled by 100. Brightness below 15 or saturation below 22
		// counts as black, white or grey and matches no range.
		if (brightness < 15f || saturation < 22f)
		{
			return null;
		}
		// Overlapping ranges resolve by list order, because the first match returns.
		for (int i = 0; i < recognizableColors.Count; i++)
		{
			RecognizableColor recognizableColor = recognizableColors[i];
			if (CheckIfColorIsInRange(hsbColor, recognizableColor))
			{
				return recognizableColor;
			}
		}
		return null;
	}

	public bool CheckIfColorIsInRange(HSBColor hsbColor, RecognizableColor colorRange)
	{
		float saturation = hsbColor.s * 100f;
		float brightness = hsbColor.b * 100f;
		float hue = hsbColor.h * 360f;
		float startHue = HSBColor.FromColor(colorRange.StartRangeColor).h * 360f;
		float finishHue = HSBColor.FromColor(colorRange.FinishRangeColor).h * 360f;
		// saturationMin and brightnessMin use the same 0-100 scale; both default to 1.
		if (saturation > saturationMin && brightness > brightnessMin)
		{
			// When the range wraps past 0, for example start 340 and finish 20, hues 340 to 359
			// and 0 to 20 both match.
			if (finishHue < startHue)
			{
				if (hue >= startHue && hue < 360f)
				{
					return true;
				}
				if (hue >= 0f && hue <= finishHue)
				{
					return true;
				}
			}
			else if (hue >= startHue && hue <= finishHue)
			{
				return true;
			}
		}
		return false;
	}

	public bool CompareColor(Color32 colorInTexture, Color32 colorToFind, bool skipBlackWhite = true)
	{
		float hue = HSBColor.FromColor(colorInTexture).h * 360f;
		float saturation = HSBColor.FromColor(colorInTexture).s * 100f;
		float brightness = HSBColor.FromColor(colorInTexture).b * 100f;
		if (skipBlackWhite && (brightness < 15f || saturation < 22f))
		{
			return false;
		}
		float hueToFind = HSBColor.FromColor(colorToFind).h * 360f;
		// The second test shifts both hues by 180 so that hues straddling 0 compare closely. For
		// 355 and 5, the raw difference is 350, but after shifting it is 175 against 185, a
		// difference of 10, which falls within the default tolerance of 15.
		if (Mathf.Abs(hue - hueToFind) < hueTolerance || Mathf.Abs(Mathf.Repeat(hue + 180f, 360f) - Mathf.Repeat(hueToFind + 180f, 360f)) < hueTolerance)
		{
			// A hue match still needs saturation and brightness above their minimums.
			return saturation > saturationMin && brightness > brightnessMin;
		}
		return false;
	}
}
