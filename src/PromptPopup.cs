/*
 * Shows a message with a variable set of buttons. It reuses the Vuettons found under buttonsHolder
 * at Awake as a pool. Initialize hides every pooled button, then labels and shows one for each
 * PromptButton, and clones more when the pool is short. Each click runs that button's action, if
 * it has one, and then closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PromptPopup : PopupView {
    [SerializeField] private Text text;
    [SerializeField] private Transform buttonsHolder;

    /// <summary>
    /// Grows as clones are added and never shrinks, so later prompts reuse the clones.
    /// </summary>
    private List<Vuetton> vuettons = new List<Vuetton>();

    public string Message {
        get { return text.text; }
        set { text.text = value; }
    }

    private void Awake() {
        vuettons.AddRange(buttonsHolder.GetComponentsInChildren<Vuetton>());
    }

    public void Initialize(string message, PromptButton[] promptButtons) {
        Message = message;
        for (var i = 0; i < vuettons.Count; i++) {
            // Hiding every button first keeps extra buttons from an earlier, longer prompt hidden.
            vuettons[i].gameObject.SetActive(false);
        }
        for (var i = 0; i < promptButtons.Length; i++) {
            // Copying to a local gives each click lambda its own button instead of a shared loop
            // variable.
            var promptButton = promptButtons[i];
            Vuetton vuetton;
            if (i < vuettons.Count) {
                vuetton = vuettons[i];
                vuetton.gameObject.SetActive(true);
            }
            else {
                // When there are more buttons than pooled ones, the first Vuetton is cloned under
                // the same holder and joins the pool.
                vuetton = Instantiate(vuettons[0]);
                // Passing false keeps the clone's local layout under the holder instead of its
                // world position.
                vuetton.transform.SetParent(buttonsHolder, false);
                vuettons.Add(vuetton);
            }

            vuetton.GetComponentInChildren<Text>().text = promptButton.Text;
            // Assigning the action replaces any handler left from an earlier prompt.
            vuetton.OnPointerClickAction = () => {
                if (promptButton.OnClick != null) {
                    promptButton.OnClick();
                }
                Close();
            };
        }
    }

    /// <summary>
    /// Pairs a label with an optional click action. A null action only closes the popup.
    /// </summary>
    [Serializable]
    public class PromptButton {
        public PromptButton(string text, Action onClick) {
            Text = text;
            OnClick = onClick;
        }
        public string Text { get; protected set; }
        public Action OnClick { get; protected set; }
    }
}
