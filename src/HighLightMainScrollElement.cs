/*
 * Pulses one main-scroll button's highlight Image while dimming the others, through a static list
 * of highlight images shared by every instance and one DOTween id, so starting or cleaning a
 * highlight affects all of them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class HighLightMainScrollElement : MonoBehaviour 
{
	private static List<Image> highlightImages = new List<Image>();
	public Image highlightImage;

	[SerializeField] private Color whiteEffect = new Color(1, 1, 1, 0.5f);
	private static Color blackColor = new Color(0, 0, 0, 0.25f);
	private static Color whiteClear = new Color(1, 1, 1, 0);
	[SerializeField] private float effectTime = 0.5f;
	[SerializeField] private Ease curve;

	List<ColorBookDefinition> books;

	private void OnEnable()
	{
		books = Director.Instance.ColorBooksDatabase.ColorBooks;

		DOTween.Kill("HighLightImageEffect");

		// ExampleButton never joins the shared list, so it is neither dimmed nor cleaned.
		if (!highlightImages.Contains(highlightImage) && !name.Equals("ExampleButton"))
		{
			highlightImages.Add(highlightImage);
		}

		highlightImage.DOColor(whiteClear, 0);
	}

	public void HighLightElement()
	{
		DOTween.Kill("HighLightImageEffect");

		foreach (Image image in highlightImages)
		{
			if (image == null)
			{
				continue;
			}

			// Others are dimmed only when the book whose BookId equals the image's parent name is
			// available.
			if (image != highlightImage && books.Find(x => 
				x.BookId.Equals(image.transform.parent.name)).isAvailable)
			{
				image.DOColor(blackColor, 0);
			}
		}

		highlightImage.DOColor(whiteClear, 0);
		highlightImage.DOColor(whiteEffect, effectTime).SetLoops(-1, LoopType.Yoyo).SetEase(curve).SetId("HighLightImageEffect");
	}

	public static void CleanHighLight()
	{
		DOTween.Kill("HighLightImageEffect");

		foreach (Image image in highlightImages)
		{
			image.DOFade(0, 0);
		}
	}
}
