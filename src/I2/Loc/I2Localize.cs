/*
 * Localization helper components and examples. CallbackNotification puts a colour translation into
 * the pending text; Example_LocalizedString logs term translations; SimpleButton turns a mouse-up
 * into an OnClick message, which dfSetLanguage handles by switching language; ToggleLanguage runs
 * test every three seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{

    #region Examples
    public class CallbackNotification : MonoBehaviour
    {
        // This is an example of how to get a callback when localize change something.
        // In this example it shows how to add a color code parameter {PLAYER_COLOR} inside a term
        // and then this color code parameter will be replace by a actual color when localizing that term
        public void OnModifyLocalization()
        {
            // Replace would fail on a null string, so nothing is done when there is no pending
            // translation.
            if (string.IsNullOrEmpty (Localize.MainTranslation))
                return;

            // Get the current Mobile Term translation and add the Color parameter
            string newColor = LocalizationManager.GetTermTranslation("Color/Red");

            // Uses the text that Localize will apply
            // Note: this is a temporal string does not modify the text on the label/mesh/material,
            // so this translation will only be applied to one of the targets (for example the mesh text)
            Localize.MainTranslation = Localize.MainTranslation.Replace("{PLAYER_COLOR}", newColor );
        }
    }


    public class Example_LocalizedString : MonoBehaviour
    {
    public LocalizedString   _MyLocalizedString;    // Serialized
    public string            _NormalString;
    [TermsPopup] public string _StringWithTermPopup;

        void Start()
        {
            //---[ Using a LocalizedString ]-----
            // The LocalizedString is a struct so it works as a string.
            // First, assign it a term (in this example the string will always get the translation for Term1)
            _MyLocalizedString = "Term1";

            // When used, it will be automatically converted to its translation
            Debug.Log (_MyLocalizedString);

            //---[ Getting the Translation (Option 1) ]-----
            // Once assigned a term, you have to cast the LocalizedString to string so it returns the current translation for that term
            _MyLocalizedString = "Term2";    
            string text = _MyLocalizedString;
            Debug.Log (text);
        }

    }

#endregion
    
    public class SimpleButton : MonoBehaviour
    {
        public void OnMouseUp()
        {
            // Unity calls OnMouseUp only on objects with a collider; DontRequireReceiver means no
            // error is raised when no component here handles OnClick.
            gameObject.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
        }            
    }
    
    public class ToggleLanguage : MonoBehaviour
    {
        // Use this for initialization
        void Start () {
            // test schedules itself again, so it runs every 3 seconds.
            Invoke ("test", 3);
        }

        void test()
        {
            // Locate the current index in the lang list
            List<string> langs = LocalizationManager.GetAllLanguages();
            // With three languages and the current one at index 2, (2+1) % 3 gives 0; a language
            // missing from the list gives -1, which is reset to 0.
            int id = langs.IndexOf(LocalizationManager.CurrentLanguage);
            if (id<0) id=0;
            else id = (id+1) % langs.Count;
            LocalizationManager.CurrentLanguage = langs[id];

            Invoke ("test", 3);
        }
    }
    
    
    public class dfSetLanguage : MonoBehaviour
    {
        public string Language;

        void OnClick()
        {
            // The language is applied only when the manager reports having it.
            if (LocalizationManager.HasLanguage(Language,true,true))
                LocalizationManager.CurrentLanguage = Language;
        }
    }
    
//--[ LanguagePopup ]--------------
    public class LanguagePopup : MonoBehaviour
    {
        public LanguageSource Source;
    }
}
