/*
 * Turns on culture-info changing in the localization manager when this component starts.
 */
using UnityEngine;

namespace I2.Loc
{
	public class AutoChangeCultureInfo : MonoBehaviour 
	{
		public void Start()
		{
			LocalizationManager.EnableChangingCultureInfo(true);
		}
	}
}
