/*
 * Keeps a per-object list of named parameter values for the Localize component on the same
 * GameObject. Setting a value overwrites the first entry with that name or appends a new one.
 * Unless told otherwise, it then re-localizes that component at once. Lookups scan the list in
 * order and return null for unknown names.
 */
using UnityEngine;
using System.Collections.Generic;


namespace I2.Loc
{
	public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
	{
        [SerializeField]
		public List<ParamValue> _Params = new List<ParamValue>();

        [System.Serializable]
        public struct ParamValue
        {
            public string Name;
            public string Value;
        }

        public string GetParameterValue( string ParamName)
        {
            if (_Params!=null)
            {
                for (int i = 0, imax=_Params.Count; i < imax; ++i)
                {
                    if (_Params[i].Name == ParamName)
                        return _Params[i].Value;
                }
            }
            return null;
        }

		public void SetParameterValue( string ParamName, string ParamValue, bool localize=true )
		{
			bool found = false;
			for (int i=0, imax=_Params.Count; i<imax; ++i)
			{
				if (_Params[i].Name == ParamName)
				{
					// ParamValue is a struct, so the entry is copied out, changed and written
					// back; assigning _Params[i].Value directly would not compile.
					LocalizationParamsManager.ParamValue pv = _Params[i];
					pv.Value = ParamValue;
                    _Params[i] = pv;
					found = true;
					break;
				}
			}

			if (!found)
				_Params.Add( new LocalizationParamsManager.ParamValue{Name=ParamName, Value = ParamValue} );

			if (localize)
				OnLocalize();
		}

		public void OnLocalize()
		{
			var loc = GetComponent<Localize>();
			if (loc!=null)
				loc.OnLocalize(true);
		}
	}
}
