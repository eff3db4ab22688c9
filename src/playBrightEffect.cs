using DG.Tweening;
using UnityEngine;

public class playBrightEffect : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve animationCurve;

	private void Start()
	{
		transform.DOLocalMove(new Vector3(100f, -200f, 0f), 5f).SetLoops(-1).SetEase(animationCurve);
	}
}
