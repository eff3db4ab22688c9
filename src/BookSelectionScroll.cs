/*
 * Builds the scroll of cover buttons for the available color books and tracks which book is
 * selected. Awake counts the available books. With more than three, the buttons are built once,
 * and the book name saved in user settings (or else the first button) is selected. With three or
 * fewer, the buttons are built on every enable with layout components turned on, the saved book is
 * selected only on the first enable, and on disable the infinite scroll is reset and the buttons
 * are destroyed. Pressing a button selects its book and records it as lastBookSelected.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BookSelectionScroll : MonoBehaviour
{
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform contentScroll;
    [SerializeField]
    private Text bannerText;
    [SerializeField]
    private Text copyright;

    private MainScreen mainScreen;

    private bool fewBooks;
    private bool firstRun = true;

    public List<Button> BookButtons { get; private set; }

    private Button lastBookSelected;

    public Button LastBookSelected { get { return lastBookSelected; } }

    private void Awake()
    {
        copyright.text = string.Empty; //clean copyright on scene loads/fillscreen 

        List<ColorBookDefinition> colorBooks = Director.Instance.ColorBooksDatabase.ColorBooks;

        mainScreen = CanvasManager.GetView(Views.Main) as MainScreen;

        var availableBooks = 0;
        for (int i = 0; i < colorBooks.Count; ++i)
        {
            ColorBookDefinition colorBook = colorBooks[i];
            var isAvailable = Director.AppConfig.GetBookAvailability(colorBook.BookId);

            if (isAvailable)
            {
                availableBooks++;
            }
        }

        // Three or fewer available books counts as few. For example, 3 gives true and 4 gives
        // false.
        fewBooks = availableBooks <= 3;

        if (!fewBooks)
        {
            FillScrollButtons();

            // Needs at least one available book: BookButtons[0] throws on an empty list. A stored
            // name that no longer matches a button falls back to the first one.
            lastBookSelected = Director.UserSettingsManager.LastBookSelected != null
                ? BookButtons.Find(x => x.name == Director.UserSettingsManager.LastBookSelected) ?? BookButtons[0]
                : BookButtons[0];

            SelectBook(lastBookSelected);
        }
    }
    private void OnEnable()
    {
        GameEventManager.OnGameEvent += HandleOnEnterBookSelectionState;

        if (fewBooks)
        {
            FillScrollButtons();
            // The buttons are rebuilt on every enable, but the saved book is selected only the
            // first time.
            if (firstRun)
            {
                lastBookSelected = Director.UserSettingsManager.LastBookSelected != null
                ? BookButtons.Find(x => x.name == Director.UserSettingsManager.LastBookSelected) ?? BookButtons[0]
                : BookButtons[0];

                SelectBook(lastBookSelected);

                firstRun = false;
            }
        }

    }

    private void OnDisable()
    {
        GameEventManager.OnGameEvent -= HandleOnEnterBookSelectionState;

        if (fewBooks)
        {
            // The infinite scroll is reset while its children still exist; they are destroyed
            // right after.
            scrollRect.gameObject.GetComponent<UI_InfiniteScroll>().Reset(true);
            RemoveScrollButtons();
        }
    }

    private void RemoveScrollButtons()
    {
        // DestroyImmediate removes each child at once, and walking backwards keeps the remaining
        // indices valid.
        for (int i = contentScroll.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(contentScroll.transform.GetChild(i).gameObject);
        }
    }

    private void FillScrollButtons()
    {
        BookButtons = new List<Button>();

        List<ColorBookDefinition> colorBooks = Director.Instance.ColorBooksDatabase.ColorBooks;

        if (fewBooks)
        {
            HorizontalLayoutGroup layoutGroup = contentScroll.GetComponent<HorizontalLayoutGroup>();
            layoutGroup.enabled = true;
            layoutGroup.spacing = 100;
            contentScroll.GetComponent<LayoutElement>().enabled = true;
            contentScroll.GetComponent<ContentSizeFitter>().enabled = true;
        }

        for (int i = 0; i < colorBooks.Count; ++i)
        {
            ColorBookDefinition colorBook = colorBooks[i];
            var isAvailable = Director.AppConfig.GetBookAvailability(colorBook.BookId);

            // Unavailable books get no button, so the interactable flag set below is always true.
            if (!isAvailable)
            {
                continue;
            }

            var buttonObj = Instantiate(Resources.Load("Prefabs/UI/ExampleButton")) as GameObject;
            Button button = buttonObj.GetComponent<Button>();

            // The button name holds the BookId. SelectBook passes it to the database, and the
            // lookups by name in Awake, OnEnable and HandleOnEnterBookSelectionState match on it.
            button.name = colorBooks[i].BookId;
            // Selection fires on pointer down, and any running scroll movement is stopped.
            button.GetComponent<Vuetton>().OnPointerDownAction = () =>
            {
                SelectBook(button);
                lastBookSelected = button;

                copyright.text = string.Empty;

                contentScroll.GetComponent<MoveScrollEffect>().StopMovingScroll();

            };

            if (fewBooks)
            {
                // With few books, each cover's first child fills its parent by enveloping it.
                buttonObj.transform.GetChild(0).GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
            }

            button.interactable = isAvailable;
            button.image.sprite = colorBooks[i].Cover;

            buttonObj.transform.SetParent(contentScroll.transform, false);

            BookButtons.Add(button);
        }
        float space = 10;
        float scale = 1.2f;
        // Width uses every book in the database, not only the available ones. For example, a
        // height of 200 and 5 books gives (200 * 1.2 + 10) * 5 - 10 = 1240.
        contentScroll.sizeDelta = new Vector2((contentScroll.rect.height * scale + space) * colorBooks.Count - space, 0f);

        // Init runs after all buttons are parented, so the infinite scroll sees the full set of
        // children.
        scrollRect.gameObject.GetComponent<UI_InfiniteScroll>().Init();

    }

    private void HandleOnEnterBookSelectionState(GameEvent gameEvent)
    {
        if (gameEvent.Type == GameEventType.InitProgress)
        {
            // Find returns null when no button's name matches the current book's BookId.
            lastBookSelected = BookButtons.Find(x => x.name == Director.Instance.ColorBooksDatabase.CurrentColorBook.BookId);
        }
    }

    public void SelectBook(Button book)
    {
        Director.Instance.ColorBooksDatabase.SelectColorBook(book.name);
        mainScreen.PunchScalePlayButton();
        book.GetComponent<Image>().color = Color.white;
        book.gameObject.GetComponent<HighLightMainScrollElement>().HighLightElement();


        Director.SoundManager.PlayCurrentIPMusic();
    }

    private void OnBookSelected(ColorBookDefinition book)
    {
        if (bannerText == null)
        {
            // When bannerText is not assigned, the first Text found under this object is used.
            Text[] texts = this.gameObject.GetComponentsInChildren<Text>();
            bannerText = texts[0];
        }
        bannerText.text = "SELECT YOUR BOOK BELOW";

    }

    private void ResetBooksAlpha()
    {
        // Every cover is set back to opaque white, and then the shared highlight is cleared.
        foreach (var book in BookButtons)
        {
            book.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }

        HighLightMainScrollElement.CleanHighLight();
    }

}
