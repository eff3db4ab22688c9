/*
 * Age gate popup: the user enters a four-digit birth year, and confirming reports success or a
 * failure message through callbacks set by the caller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AgeGatePopup : PopupView
{
    [SerializeField]
    Vuetton closeButton = null;
    [SerializeField]
    Vuetton confirmButton = null;
    [SerializeField]
    InputField inputYearField = null;
    public System.Action<AgeGatePopup> OnSuccess { get; set; }
    public System.Action<AgeGatePopup, String> OnFailure { get; set; }

    /// <summary>
    /// Accepted ages run from 13 to 120 inclusive.
    /// </summary>
    public const int MinAge = 13;
    public const int MaxAge = 120;
    public static string NotOlderThanMinAgeMessage;
    public static string NotValidAgeMessage;

    private void Start()
    {
        NotOlderThanMinAgeMessage = string.Format(Localization.GetText("You need to be at least {0} to continue"), MinAge);
        NotValidAgeMessage = Localization.GetText("That is not a valid date of birth");

        closeButton.OnPointerClickAction = () =>
        {
            Close();
        };

        confirmButton.OnPointerClickAction = () =>
        {
            CheckAge();
        };
        confirmButton.GetComponent<Button>().interactable = false;

        // Returning '\0' makes the InputField drop the typed character, so only digits get in.
        inputYearField.onValidateInput += delegate (string text, int charIndex, char addedChar) { return CheckInputValue(addedChar); };

        inputYearField.onEndEdit.AddListener(delegate (string text)
        {
            // Confirm is enabled only when editing ends with exactly four characters.
            if (text.Length == 4)
            {
                confirmButton.GetComponent<Button>().interactable = true;
            }
            else
            {
                confirmButton.GetComponent<Button>().interactable = false;
            }
        });
    }

    char CheckInputValue(char addedChar)
    {
        return char.IsNumber(addedChar) ? addedChar : '\0';
    }

    /// <summary>
    /// The age uses the year alone, so month and day are ignored. Text that fails to parse becomes
    /// year 0, giving an age equal to the current year, which is over 120 and gets the invalid
    /// message. A future year gives a negative age and gets the minimum-age message.
    /// </summary>
    private void CheckAge()
    {
        int currentYear = DateTime.Now.Year;
        int year;
        if (!int.TryParse(inputYearField.text, out year))
        {
            year = 0;
        }
        int age = currentYear - year;

        if (age >= MinAge && age <= MaxAge)
        {
            if (OnSuccess != null)
            {
                OnSuccess(this);
            }
        }
        else
        {
            string message = string.Empty;
            if (age < MinAge)
            {
                message = NotOlderThanMinAgeMessage;
            }
            else if (age > MaxAge)
            {
                message = NotValidAgeMessage;
            }
            if (OnFailure != null)
            {
                OnFailure(this, message);
            }
        }
    }

    /// <summary>
    /// Callbacks are cleared before closing so they cannot fire after the popup closes.
    /// </summary>
    public override void Close()
    {
        OnSuccess = null;
        OnFailure = null;
        base.Close();
    }
}
