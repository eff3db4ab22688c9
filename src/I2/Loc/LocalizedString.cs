/*
 * Wraps a term so it can be a serialized field that converts to and from plain strings. Converting
 * to a string translates the term and then fills in parameters.
 */
using System;
using UnityEngine;

namespace I2.Loc
{
	[Serializable]
	public struct LocalizedString
	{
		public string mTerm;

		public bool mRTL_IgnoreArabicFix;
		public int mRTL_MaxLineLength;
		public bool mRTL_ConvertNumbers;

		public static implicit operator string(LocalizedString s)
		{
			return s.ToString();
		}

		public static implicit operator LocalizedString(string term)
		{
			return new LocalizedString{mTerm=term};
		}

        public override string ToString ()
		{
			// The stored flags are inverted here: mRTL_IgnoreArabicFix false enables the RTL fix,
			// and mRTL_ConvertNumbers false passes true as the ignore-numbers argument.
			string value = LocalizationManager.GetTermTranslation(mTerm, !mRTL_IgnoreArabicFix, mRTL_MaxLineLength, !mRTL_ConvertNumbers);
			LocalizationManager.ApplyLocalizationParams(ref value);
			return value;
		}
	}
}
