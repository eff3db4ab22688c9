/*
 * Shows a main-menu book cover that swaps its image with a bounce: it shrinks to zero, takes a
 * sprite made from the new texture, then grows back to full size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class BounceMainMenuBook : EffectBounce{

	[SerializeField]
	private Image cover;
	public Image Cover {
		get { return cover; }
	}

	[SerializeField]
	private Image shadow;
	public Image Shadow {
		get { return shadow; }
	}
	[SerializeField]
	private float exitTime=0.2f;
	[SerializeField]
	private float enterTime=0.5f;

	/// <summary>
	/// The scale is set to zero on enable and on disable, so the cover starts hidden until a Change
	/// grows it.
	/// </summary>
	void OnEnable ()
	{
		rt.DOScale(Vector3.zero, 0);
	}
	void OnDisable ()
	{
		rt.DOScale(Vector3.zero, 0);
	}
	public void ChangeTexture(Texture2D texture)
	{
		// Coroutines cannot start on an inactive object, so calls made while hidden are dropped;
		// stopping by name restarts the swap when calls come quickly one after another.
		if(gameObject.activeInHierarchy)
		{
			StopCoroutine("Change");
			StartCoroutine("Change",texture);
		}
	}
	IEnumerator Change(Texture2D texture){
		// Kills a grow still running from an earlier swap so that it does not fight the new
		// shrink.
		DOTween.Kill("EnteringBounceEffect");
		KillAnimation();
	    rt.DOScale (Vector3.zero, exitTime ).SetEase (Ease.InQuad);
		yield return new WaitForSeconds (exitTime);
		// The sprite spans the whole texture, with its pivot at the centre.
		cover.sprite = Sprite.Create (texture, new Rect(0,0,texture.width,texture.height), new Vector2 (0.5f, 0.5f));
		rt.DOScale(Vector3.one, enterTime ).SetEase (Ease.OutQuad).SetId ("EnteringBounceEffect");
	}
}
