/*
 * Fills a scroll view's content with buttons cloned from the first button already under it, binds
 * each to a ButtonData entry, and slides the visible ones in with staggered delays. CreateButtons
 * rebuilds the whole set, reusing existing children and parking the extras, while AddButton
 * appends one button at a time. A button's ButtonId is its GameObject name. UnlockButton,
 * UpdateButton and the highlight methods find buttons through the list that CreateButtons and
 * AddButton refresh.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AddElementScroll : MonoBehaviour {
    [SerializeField]
	protected ScrollRect scroll;

    [SerializeField]
    protected Transform content;

    [SerializeField]
    protected GridLayoutGroup grid;

    /// <summary>
    /// Rebuilt from content's children, inactive ones included, at the start of CreateButtons and
    /// AddButton, so it also holds parked buttons.
    /// </summary>
    protected List<AddElementScrollButton> buttons = new List<AddElementScrollButton>();

    /// <summary>
    /// AddButton reads only its count, to decide whether the template child is still free to use.
    /// </summary>
    protected List<ButtonData> currentButtonData = new List<ButtonData>();

    public List<AddElementScrollButton> Buttons { get { return buttons; } }

    /// <summary>
    /// OnClick receives the clicked button. Unlocked sets interactability and, unless showLocked is
    /// passed, visibility.
    /// </summary>
    [Serializable]
    public class ButtonData
    {
        public Sprite Preview;
        public Action<AddElementScrollButton> OnClick;
        public Color32 BackgroundColor = Color.white;
        public bool Unlocked = true;
        public string ButtonId;
		public bool Highlight;

        public ButtonData(Sprite preview, Action<AddElementScrollButton> onClick, bool unlocked, string buttonId)
        {
            Preview = preview;
            OnClick = onClick;
            Unlocked = unlocked;
            ButtonId = buttonId;
        }

        public ButtonData(string buttonId)
        {
            ButtonId = buttonId;
        }

    }

    /// <summary>
    /// showTime is each tween's length in seconds, and delay is multiplied by the button's index,
    /// so index 3 starts 0.3 s later.
    /// </summary>
    float showTime = 0.5f, delay = 0.1f;

    /// <summary>
    /// Needs at least one AddElementScrollButton under content, because buttons[0] is the clone
    /// template. With 5 children and 3 entries, children 0–2 are reused and children 3 and 4 are
    /// hidden.
    /// </summary>
    public List<AddElementScrollButton> CreateButtons(ButtonData[] buttonData, bool showLocked = false)
    {
        buttons = new List<AddElementScrollButton>(content.GetComponentsInChildren<AddElementScrollButton>(true));

        currentButtonData = new List<ButtonData>(buttonData);

        for(int i = 0; i < buttonData.Length; i++)
        {
            ButtonData data = buttonData[i];


            AddElementScrollButton btn = null;

            if(i < buttons.Count)
            {

                btn = buttons[i];
            }
            else
            {
                btn = Instantiate(buttons[0]);
                btn.transform.SetParent(content, false);
                buttons.Add(btn);
            }

            // data is declared inside the loop, so each lambda calls its own entry's OnClick.
            btn.Initialize(data.Preview, b => data.OnClick(b), data.ButtonId, data.BackgroundColor);

            btn.Interactable = data.Unlocked;
            btn.gameObject.SetActive(data.Unlocked || showLocked);

			btn.Highlight (data.Highlight);

        }

        // Buttons past the data are hidden and renamed, so lookups by an earlier id no longer
        // match them.
        for(int i = buttons.Count - 1; i > buttonData.Length-1 ; i--)
        {
            buttons[i].gameObject.SetActive(false);
            buttons[i].ButtonId = "unused";
        }

        ShowButtons();

        return buttons;
    }

    /// <summary>
    /// The template child is reused only while no data has been recorded; after that, buttons[0] is
    /// cloned. Unlike CreateButtons, this sets neither interactability nor highlight and plays no
    /// animation.
    /// </summary>
    public AddElementScrollButton AddButton(ButtonData buttonData, bool showLocked = false)
    {
        buttons = new List<AddElementScrollButton>(content.GetComponentsInChildren<AddElementScrollButton>(true));
        AddElementScrollButton btn = null;

        if (currentButtonData.Count == 0)
        {

            btn = buttons[0];
        }
        else
        {
            btn = Instantiate(buttons[0]);
            btn.transform.SetParent(content, false);
            buttons.Add(btn);
        }

        btn.Initialize(buttonData.Preview, buttonData.OnClick, buttonData.ButtonId, buttonData.BackgroundColor);

        btn.gameObject.SetActive(buttonData.Unlocked || showLocked);
        currentButtonData.Add(buttonData);

        return btn;
    }

    /// <summary>
    /// Only the first button with a matching id is unlocked; with no match, nothing happens.
    /// </summary>
    public void UnlockButton(string buttonId)
    {
        for(int i = 0; i < buttons.Count; i++)
        {
            if(buttons[i].ButtonId == buttonId)
            {
                UnlockButton(buttons[i]);
				return;
            }
        }
    }

    public void UnlockButton(AddElementScrollButton button)
    {
        button.Interactable = true;
        button.gameObject.SetActive(true);
        ShowButton(button, 0);
    }

    public void ShowButtons()
    {
        scroll.horizontalNormalizedPosition = 0;

        for (int i = 0; i < buttons.Count; i++)
        {
            AddElementScrollButton button = buttons[i];
            
            if (button.gameObject.activeInHierarchy)
            {
                // i also counts hidden buttons, so a hidden button before this one still adds to
                // its delay.
                ShowButton(button, i);    
            }
        }
    }

    void ShowButton(AddElementScrollButton button, float position)
    {
        // Raises the bottom edge 200 units, then eases it back to 0, so the button grows down into
        // place.
        button.RectTransform.offsetMin = new Vector2(button.RectTransform.offsetMin.x, 200);
        DOTween.To(
            () => button.RectTransform.offsetMin,
            y => button.RectTransform.offsetMin = y,
            new Vector2(button.RectTransform.offsetMin.x, 0), showTime).SetDelay(delay * position).SetEase(Ease.OutCirc);
    }

    public void HideButtons()
    {
        // Spacing of minus the cell width cancels each cell's step, so every cell lands at the
        // first cell's position.
        grid.spacing = new Vector2(-grid.cellSize.x, 0);
    }

    /// <summary>
    /// Every button with the matching id is updated. Locked data leaves the button's current lock
    /// state as it is.
    /// </summary>
    public void UpdateButton(ButtonData buttonData)
    {
        for(int i = 0; i < buttons.Count; i++)
        {
            AddElementScrollButton button = buttons[i];

			if (button.ButtonId == buttonData.ButtonId) {

                button.Initialize(buttonData.Preview, buttonData.OnClick, buttonData.ButtonId, buttonData.BackgroundColor);

				if(buttonData.Unlocked)
                    UnlockButton(button);
			}
        }
    }

    /// <summary>
    /// Works as a toggle: clicking the highlighted button clears it, and clicking any other button
    /// makes it the only highlighted one.
    /// </summary>
    public void HighlightButton(AddElementScrollButton button)
    {
        if (button.Highlighted)
        {
            
            button.Highlight(false);
        }
        else
        {
            for (int i = 0; i < buttons.Count; i++)
                buttons[i].Highlight(buttons[i] == button);
        }
    }

    public void LowlightButtons()
    {
        for (int i = 0; i < buttons.Count; i++)
            buttons[i].Highlight(false);

    }
}
