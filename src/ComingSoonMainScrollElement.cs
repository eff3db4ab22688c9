/*
 * Presents a coming-soon flag that reads the child object's own active state; setting it toggles
 * that object and logs.
 */
using UnityEngine;

public class ComingSoonMainScrollElement : MonoBehaviour
{
    [SerializeField]
    private GameObject comingSoonElement;

    public bool ComingSoon
    {
        get { return comingSoonElement.activeSelf; }
        set {
            Debug.Log("here");
            comingSoonElement.SetActive(value);}
    }
}
