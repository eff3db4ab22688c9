// Stand-in for I2 Localization's Localize component: puts its term's translation (the label's own
// text when no term is set), with parameters filled in, into the UI Text on its GameObject.
// MainTranslation holds the pending text while LocalizeCallBack runs, so a callback may change it.
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		public string Term;
		public EventCallback LocalizeCallBack = new EventCallback();

		public static string MainTranslation;

		void OnEnable()
		{
			OnLocalize();
		}

		public void OnLocalize(bool Force = false)
		{
			if (!Force && !(enabled && gameObject.activeInHierarchy))
				return;
			var label = GetComponent<Text>();
			if (string.IsNullOrEmpty(Term) && label != null)
				Term = label.text;
			MainTranslation = LocalizationManager.GetTermTranslation(Term) ?? Term;
			LocalizeCallBack.Execute(this);
			LocalizationManager.ApplyParams(ref MainTranslation, GetComponents<LocalizationParamsManager>());
			LocalizationManager.ApplyLocalizationParams(ref MainTranslation);
			if (label != null)
				label.text = MainTranslation;
			MainTranslation = null;
		}
	}
}
