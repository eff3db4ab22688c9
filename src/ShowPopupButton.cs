/*
 * Makes this object's Button show the assigned popup on click; without a Button or a popup nothing
 * is wired.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowPopupButton : MonoBehaviour
{
    [SerializeField] PopupView popup;

    Button button;

    private void Start()
    {
        button = GetComponent<Button>();
        if(button != null && popup != null)
            button.onClick.AddListener(() =>
            {
                popup.Show();
            });
    }
}
