using DG.Tweening;


using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour of its own; Start is empty.
/// </summary>
public class PumpingEffect : MonoBehaviour
{
    private void Start()
    {
    }
}
