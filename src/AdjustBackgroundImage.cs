/*
 * Makes a background image cover its parent without distortion by setting an AspectRatioFitter to
 * EnvelopeParent with the sprite texture's width-to-height ratio, each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdjustBackgroundImage : MonoBehaviour {

	[SerializeField]
	private Image image;

	[SerializeField]
	private AspectRatioFitter aspectFitter;
	//*
	//* *	// Unity Methods
	//* *	// -----------------------------------------
	//*/ 
	void OnEnable ()
	{
		AdjustImage ();
	}

	//*
	//* *	Public Methods
	//* *	// -----------------------------------------
	//*/ 
	public void AdjustImage ()
	{
		aspectFitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
		// The float casts avoid integer division. For example, 2048x1536 gives 1.333, not 1.
		aspectFitter.aspectRatio = (float)image.sprite.texture.width / (float)image.sprite.texture.height;
	}
}
