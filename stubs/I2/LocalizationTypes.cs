// Stand-in for I2 Localization's small types that src names: the parameter-source interface, the
// inspector's term-picker attribute, and LanguageSource (the terms live in Resources/I2Languages.json
// here, read by LocalizationManager, so the component holds nothing).
using System;
using UnityEngine;

namespace I2.Loc
{
	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TermsPopupAttribute : Attribute
	{
	}

	public class LanguageSource : MonoBehaviour
	{
	}
}
