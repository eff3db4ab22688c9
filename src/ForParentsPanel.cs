/*
 * Refills the title and two help texts from Localization each time the panel is enabled, so they
 * follow the current language.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForParentsPanel : MonoBehaviour {
	public Text label;
	public Text firstText;
	public Text secondText;

	void OnEnable(){
		label.text = Localization.GetText ("For Parents");
		firstText.text = Localization.GetText ("HelpScreen1");
		secondText.text = Localization.GetText ("HelpScreen2");
	}	
}
