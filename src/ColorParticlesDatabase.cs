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
/// <summary>
/// Holds the particle effects for every book and maps scanned pixel colours to the recognisable
/// colours.
/// </summary>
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
		// Core particles are reset to free and shared, while book particles keep their own flags.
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
			// MainColor is the HSB midpoint between the two ends of the range, so any value set in
			// the inspector is overwritten.
			recognizableColor.MainColor = HSBColor.Lerp(HSBColor.FromColor(recognizableColor.StartRangeColor), HSBColor.FromColor(recognizableColor.FinishRangeColor), 0.5f).ToColor();
		}
	}

	public ParticleEffectDefinition FindColorParticle(string colorParticleId)
	{
		return particles.Find((ParticleEffectDefinition c) => c.EffectParticleId == colorParticleId);
	}

	public RecognizableColor GetRecognizableColor(Color32 color)
	{
		HSBColor hSBColor = HSBColor.FromColor(color);
		float num = hSBColor.s * 100f;
		float num2 = hSBColor.b * 100f;
		// Pixels that are dark (brightness below 15%) or greyish (saturation below 22%) count as
		// black or white and match nothing. Otherwise the first range in list order that matches
		// wins.
		if (num2 < 15f || num < 22f)
		{
			return null;
		}
		for (int i = 0; i < recognizableColors.Count; i++)
		{
			RecognizableColor recognizableColor = recognizableColors[i];
			if (CheckIfColorIsInRange(hSBColor, recognizableColor))
			{
				return recognizableColor;
			}
		}
		return null;
	}

	public bool CheckIfColorIsInRange(HSBColor hsbColor, RecognizableColor colorRange)
	{
		float num = hsbColor.s * 100f;
		float num2 = hsbColor.b * 100f;
		float num3 = hsbColor.h * 360f;
		float num4 = HSBColor.FromColor(colorRange.StartRangeColor).h * 360f;
		float num5 = HSBColor.FromColor(colorRange.FinishRangeColor).h * 360f;
		if (num > saturationMin && num2 > brightnessMin)
		{
			// When the end hue is lower than the start hue, the range wraps past 0°. For example,
			// a start of 340 and an end of 20 accepts 350 and 10.
			if (num5 < num4)
			{
				if (num3 >= num4 && num3 < 360f)
				{
					return true;
				}
				if (num3 >= 0f && num3 <= num5)
				{
					return true;
				}
			}
			else if (num3 >= num4 && num3 <= num5)
			{
				return true;
			}
		}
		return false;
	}

	public bool CompareColor(Color32 colorInTexture, Color32 colorToFind, bool skipBlackWhite = true)
	{
		float num = HSBColor.FromColor(colorInTexture).h * 360f;
		float num2 = HSBColor.FromColor(colorInTexture).s * 100f;
		float num3 = HSBColor.FromColor(colorInTexture).b * 100f;
		if (skipBlackWhite && (num3 < 15f || num2 < 22f))
		{
			return false;
		}
		float num4 = HSBColor.FromColor(colorToFind).h * 360f;
		// The second test shifts both hues by 180°, so pairs near the 0/360 seam still match. For
		// example, 355 and 5 become 175 and 185, a difference of 10.
		if (Mathf.Abs(num - num4) < hueTolerance || Mathf.Abs(Mathf.Repeat(num + 180f, 360f) - Mathf.Repeat(num4 + 180f, 360f)) < hueTolerance)
		{
			return num2 > saturationMin && num3 > brightnessMin;
		}
		return false;
	}
}
