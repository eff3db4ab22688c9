/*
 * Passes a language string straight to Localization.ChangeLanguage, for use from UI events.
 */
using UnityEngine;
  public class ChangeLanguage : MonoBehaviour
  {
      public void Change(string lang)
      {
          Localization.ChangeLanguage(lang);
      }
  }
