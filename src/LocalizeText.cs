using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Replaces the text of a UI Text with its localized version on start.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizeText : MonoBehaviour
{
	private Text text;

	private void Start()
	{
		text = GetComponent<Text>();
		// Only the text present at Start is translated; later changes and language switches are
		// not applied.
		text.text = Localization.GetText(text.text);
	}
}
