/*
 * Popup that asks the user to type a three-digit code shown spelled out in words, as a check
 * before some action. Each time it is enabled, GenerateCode picks a new code. Keypad buttons
 * append digits through InsertNumber. CheckCode either runs OnSuccess or swaps to a wrong-code
 * panel, whose button runs OnFailure or starts over with a new code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CodePopup : PopupView
{
    private string[] numNames = new string[] {
        "ZERO",
        "ONE",
        "TWO",
        "THREE",
        "FOUR",
        "FIVE",
        "SIX",
        "SEVEN",
        "EIGHT",
        "NINE"
    };

    private int codeGenerated;

    [SerializeField]
    private Text codeLabel;
    [SerializeField]
    private Text codeInserted;

    [SerializeField]
    private GameObject codePanel;

    [SerializeField]
    private GameObject wrongCode;
    [SerializeField]
    private Text wrongCodeText;
    [SerializeField]
    private Button wrongCodeButton;

    [SerializeField]
    private Text clearButtonText;

    private string defaultWrongCodeText = "Wrong code";

    private void OnEnable()
    {
        GenerateCode();
    }

    public System.Action OnSuccess
    {
        get; set;
    }
    public Action<CodePopup> OnFailure
    {
        get; set;
    }

    public string WrongCodeMessage
    {
        get; set;
    }

    public void GenerateCode()
    {
        System.Random random = new System.Random();

        int firstDigit = random.Next(0, 10);
        int secondDigit = random.Next(0, 10);
        int thirdDigit = random.Next(0, 10);

        // E.g. digits 0, 4, 7 give codeGenerated 47 and the label ZERO-FOUR-SEVEN; the typed "047"
        // parses to 47, so a leading zero still matches.
        codeGenerated = (firstDigit * 100) + (secondDigit * 10) + thirdDigit;
        codeLabel.text = numNames[firstDigit] + "-" + numNames[secondDigit] + "-" + numNames[thirdDigit];
        codeInserted.text = string.Empty;
        wrongCode.SetActive(false);
        codePanel.SetActive(true);
    }

    public void InsertNumber(string value)
    {
        // Caps input at three characters, the length of every generated code.
        if (codeInserted.text.Length < 3)
        {
            codeInserted.text += value;
        }
    }

    public void ClearCodeInserted()
    {
        if (!string.IsNullOrEmpty(codeInserted.text))
        {
            codeInserted.text = string.Empty;
        }
        else
        {
            this.Close();
        }
    }

    /// <summary>
    /// Keeps the button label in step with ClearCodeInserted: CLEAR while digits are typed, CANCEL
    /// when a tap would close the popup.
    /// </summary>
    void OnGUI()
    {
        if (!string.IsNullOrEmpty(codeInserted.text))
        {
            clearButtonText.text = "CLEAR";
        }
        else
        {
            clearButtonText.text = "CANCEL";
        }
    }
    
    public void CheckCode()
    {
        // Empty input counts as wrong; that check comes first so int.Parse never sees an empty
        // string.
        if (!string.IsNullOrEmpty(codeInserted.text) && codeGenerated == int.Parse(codeInserted.text))
        {
            // Input is non-empty here, so this clears it rather than closing the popup.
            ClearCodeInserted();
            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }
        else
        {
            codePanel.SetActive(false);
            wrongCode.SetActive(true);
            wrongCodeText.text = !string.IsNullOrEmpty(WrongCodeMessage) ? WrongCodeMessage : defaultWrongCodeText;

            // Removing old listeners keeps repeated failures from stacking handlers on the button.
            wrongCodeButton.onClick.RemoveAllListeners();

            if (OnFailure != null)
            {
                wrongCodeButton.onClick.AddListener(() => {

                    OnFailure(this);
                });
            }
            else
            {
                wrongCodeButton.onClick.AddListener(() => {

                    GenerateCode();
                });
            }
        }
    }

    public override void Close()
    {
        // Callbacks are dropped so a closed popup cannot invoke them later.
        OnSuccess = null;
        OnFailure = null;

        base.Close();
    }
}
