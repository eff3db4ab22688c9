/*
 * Static helpers that return a term's translation for custom scripts. Each overload forwards more
 * RTL options to the manager. Unlike LocalizedString, none of them fills in localization
 * parameters.
 */
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// This script can be used to get any localized value from all your custom scripts
    /// </summary>
    public static class ScriptLocalization
    {
		public static string Get( string Term )
		{
			// With no flag given, the RTL fix follows the current language's direction.
			return LocalizationManager.GetTermTranslation(Term, LocalizationManager.IsRight2Left);
		}

		public static string Get( string Term, bool FixForRTL  )
		{
			return LocalizationManager.GetTermTranslation(Term, FixForRTL);
		}

		public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL )
		{
			return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL);
		}

		public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL, bool ignoreNumbers )
		{
			return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreNumbers);
		}
    }
}
