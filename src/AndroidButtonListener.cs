/*
 * Sends the device back key (Escape) to the open popup, or to the current view if no popup is
 * open.
 */
using UnityEngine;

public class AndroidButtonListener : MonoBehaviour
{
    static AndroidButtonListener instance = null;

    void Start()
    {
        // Only the first instance stays active. Later ones destroy only this component, not their
        // GameObject.
        if (instance != null)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The OSX editor check lets the back key be tested in the editor.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.OSXEditor)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                OnBackButton();
            }
        }
    }

    public void OnBackButton()
    {
        if (CanvasManager.PopupHolder.CurrentPopup != null)
        {
            CanvasManager.PopupHolder.CurrentPopup.OnDeviceBackButton();
        }
        else if (CanvasManager.CurrentView != null)
        {
            CanvasManager.CurrentView.OnDeviceBackButton();
        }
    }
}
