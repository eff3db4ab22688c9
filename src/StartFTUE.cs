/*
 * Makes this object's Button open the FTUE view, mark the tutorial active and reset each tutorial
 * completion flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StartFTUE : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            CanvasManager.LoadView(Views.FTUE);

            Director.IsTutorialActive = true;
             
            foreach (AlertPlayIcons.PlayButtons icon in Enum.GetValues(typeof(AlertPlayIcons.PlayButtons)))
            {
                 // Indexed by each enum value's integer, so the list needs an entry for each
                 // value.
                 Director.UserSettingsManager.CompletedTutorials[(int)icon] = false;
            }
        });
    }
}
