using DG.Tweening;


using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Has no behaviour of its own; the constructor and Start are empty.
/// </summary>
public class PumpingEffect : MonoBehaviour
{
    public PumpingEffect()
    {
    }

    private void Start()
    {
    }
}
