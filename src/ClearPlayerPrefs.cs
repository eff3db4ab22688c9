/*
 * Deletes every stored PlayerPrefs key and logs that it did.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearPlayerPrefs : MonoBehaviour
{
    public void Clear()
    {
        PlayerPrefs.DeleteAll();
        Debug.Log("cleared playerpref");
    }
}
