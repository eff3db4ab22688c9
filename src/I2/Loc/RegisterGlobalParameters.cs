/*
 * Base component that registers itself as a global parameter source while enabled and re-localizes
 * everything when it registers. Here GetParameterValue always returns null, so subclasses supply
 * the values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public class RegisterGlobalParameters : MonoBehaviour, ILocalizationParamsManager
	{
		public virtual void OnEnable()
		{
			// The check stops a second registration and a redundant full re-localization when the
			// component is enabled again.
			if (!LocalizationManager.ParamManagers.Contains(this))
			{
				LocalizationManager.ParamManagers.Add(this);
				LocalizationManager.LocalizeAll(true);
			}
		}

		public virtual void OnDisable()
		{
			LocalizationManager.ParamManagers.Remove( this );
		}

		public virtual string GetParameterValue( string ParamName )
		{
			return null;
		}
	}
}
