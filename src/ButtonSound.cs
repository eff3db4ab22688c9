/*
 * Plays the shared button sound on every click of this object's Button, and can destroy a scan
 * helper clone found by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour
{
    Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
    }

    private void Start()
    {
        button.onClick.AddListener(() =>
        {
            Director.SoundManager.PlayButton();
        });
    }

    public void RemoveScanHelper() {
        var scanHelper = GameObject.Find("ScanHelper(Clone)");

        if (scanHelper != null) { Destroy(scanHelper); }

    }
}
