/*
 * Popup that downloads a high-quality page image, shows it, and lets the user email or print the
 * downloaded file. LoadImageFromRemote blanks the image and starts a coroutine download. On
 * success the callback stores the local file path, enables the three buttons and builds a sprite
 * from the file; both outcomes hide the spinner. Emailing goes through an age gate popup, printing
 * goes straight to PrinterManager, and each closes this popup afterward.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BoughtPagePopup : PopupView
{
    [SerializeField]
    private Image boughtPageImage;
    [SerializeField]
    private Transform spinner;
    [SerializeField]
    private Vuetton sendButton;
    [SerializeField]
    private Vuetton printButton;
    [SerializeField]
    private Vuetton closeButton;
    [SerializeField]
    private GameObject AgeGatePopup;

    private string HQFilePath;
    private string bookid;
    private string filename;
    private Sprite failsafeImage;

    private void Awake()
    {
        this.AgeGatePopup.SetActive(false);
        sendButton.OnPointerClickAction = () =>
        {
            SendToEmail();
        };

        printButton.OnPointerClickAction = () =>
        {
            SendToPrinter();
        };

        closeButton.OnPointerClickAction = () =>
        {
            Close();
        };
    }

    private void Update()
    {
        // Spins the spinner at 200 degrees per second while it is visible.
        if(spinner != null && spinner.gameObject.activeInHierarchy)
        {
            spinner.Rotate(Vector3.back, Time.deltaTime * 200f);
        }
    }

    public void LoadImageFromRemote(string Filename, Sprite FailsafeImage, string BookID = null)
    {
        boughtPageImage.sprite = null;
        boughtPageImage.color = Color.clear;

        this.bookid = BookID;
        this.filename = Filename;
        this.failsafeImage = FailsafeImage;

        DownloadImage(failsafeImage);
    }

    private void DownloadImage(Sprite failsafeImage)
    {
        spinner.gameObject.SetActive(true);

        // Uses BookID when given, else the book in BoughtBook; e.g. BookID "abc" gives "/HQ/abc/".
        string folderPath = "/HQ/" + (!String.IsNullOrEmpty(this.bookid) ? this.bookid : BoughtBook.book.BookId) + "/";
        StartCoroutine(Utils.DownloadImage(folderPath, this.filename, filepath =>
        {
            // HQFilePath is only set here, so sending or printing relies on a finished download.
            this.HQFilePath = filepath;
            sendButton.GetComponent<Button>().interactable = true;
            printButton.GetComponent<Button>().interactable = true;
            closeButton.GetComponent<Button>().interactable = true;
            // The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded image,
            // and the sprite gets a centered pivot at 100 pixels per unit.
            var texture = new Texture2D(1, 1);
            texture.LoadImage(System.IO.File.ReadAllBytes(filepath));

            var rect = new Rect(0, 0, texture.width, texture.height);
            Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100.0f);

            this.boughtPageImage.sprite = sprite;
            this.boughtPageImage.color = Color.white;
            spinner.gameObject.SetActive(false);
        }, () => spinner.gameObject.SetActive(false)));
    }

    public void SendToEmail()
    {
        this.AgeGatePopup.SetActive(true);
        // Disabled so a second tap cannot start another send.
        sendButton.GetComponent<Button>().interactable = false;

        // The email is only sent from OnSuccess, once the age gate passes; because the types
        // differ, ShowPopup replaces this popup as the current one.
        AgeGatePopup ageGatePopup = CanvasManager.PopupHolder.ShowPopup<AgeGatePopup>();
        ageGatePopup.OnSuccess = (popup) => {
            ARManager.Instance.forceReload = true;
            NativeToolkit.SendEmail("Book Page", string.Empty, this.HQFilePath, string.Empty, string.Empty, string.Empty);
            popup.Close();
        };

        ageGatePopup.OnClosed = (popup) => {
            popup.Close();
        };

        this.Close();
    }

    public void SendToPrinter()
    {
        ARManager.Instance.forceReload = true;
        printButton.GetComponent<Button>().interactable = false;
        PrinterManager.PrintImage(this.HQFilePath);
        this.Close();
    }
}
