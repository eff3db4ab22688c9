// Stand-in for Unity UI's interactive widgets (UnityEngine.UI Selectable, Button, Toggle, Slider,
// InputField, ScrollRect): plain data with their events; UnityEngine.StandIn.UITap taps them.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		public bool interactable = true;
		public Transition transition = Transition.ColorTint;

		public Image image
		{
			get { return GetComponent<Image>(); }
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn != value)
				{
					m_IsOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	/// <summary>
	/// An empty body: Unity's value, minValue, maxValue and onValueChanged are absent here.
	/// </summary>
	public class Slider : Selectable
	{
	}

	public class InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		public class SubmitEvent : UnityEvent<string>
		{
		}

		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnValidateInput onValidateInput;
		[SerializeField] string m_Text = "";

		// As in Unity, text set by code passes each character through onValidateInput.
		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (onValidateInput != null)
				{
					string kept = "";
					foreach (char c in value)
					{
						char v = onValidateInput(kept, kept.Length, c);
						if (v != '\0')
						{
							kept += v;
						}
					}
					value = kept;
				}
				m_Text = value;
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		/// <summary>
		/// Plain fields: setting a normalized position moves no content here, unlike Unity's
		/// setters, which scroll it.
		/// </summary>
		public float horizontalNormalizedPosition;
		public float verticalNormalizedPosition;
	}
}
