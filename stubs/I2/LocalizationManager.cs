// Stand-in for I2 Localization's LocalizationManager: the languages and terms come from
// Resources/I2Languages.json ({"languages":[{"name","code"}], "terms":{code:{term:text}}});
// the current language is kept in PlayerPrefs ("I2 Language"), else the first listed. A term
// the current language lacks gives null. Right-to-left shaping is not done.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		const string PrefsKey = "I2 Language";

		static List<(string name, string code)> languages;
		static Dictionary<string, Dictionary<string, string>> terms;
		static bool changeCultureInfo;

		public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

		static void Load()
		{
			if (languages != null)
				return;
			languages = new List<(string, string)>();
			terms = new Dictionary<string, Dictionary<string, string>>();
			using var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(UnityEngine.StandIn.Engine.ResourcesPath, "I2Languages.json")));
			foreach (var lang in doc.RootElement.GetProperty("languages").EnumerateArray())
				languages.Add((lang.GetProperty("name").GetString(), lang.GetProperty("code").GetString()));
			foreach (var lang in doc.RootElement.GetProperty("terms").EnumerateObject())
			{
				var table = terms[lang.Name] = new Dictionary<string, string>();
				foreach (var term in lang.Value.EnumerateObject())
					table[term.Name] = term.Value.GetString();
			}
		}

		public static string CurrentLanguage
		{
			get
			{
				Load();
				string saved = PlayerPrefs.GetString(PrefsKey, "");
				// With no valid saved name, this falls back to the first listed language, where I2
				// would first try to match the device's system language.
				return languages.Exists(l => l.name == saved) ? saved : languages[0].name;
			}
			set
			{
				Load();
				if (!languages.Exists(l => l.name == value) || value == CurrentLanguage)
					return;
				PlayerPrefs.SetString(PrefsKey, value);
				PlayerPrefs.Save();
				ApplyCulture();
				LocalizeAll(true);
			}
		}

		public static string CurrentLanguageCode
		{
			get { string name = CurrentLanguage; return languages.Find(l => l.name == name).code; }
			set { Load(); var lang = languages.Find(l => l.code == value); if (lang.name != null) CurrentLanguage = lang.name; }
		}

		public static bool IsRight2Left
		{
			// Only these bare codes count, so a regional code such as ar-SA gives false here,
			// while I2 also lists the regional Arabic codes as right-to-left.
			get { string code = CurrentLanguageCode; return code == "ar" || code == "he" || code == "fa" || code == "ur" || code == "yi"; }
		}

		public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true)
		{
			Load();
			return languages.Exists(l => l.name == Language || (AllowDiscartingRegion && StripRegion(l.name) == StripRegion(Language)));
		}

		static string StripRegion(string name)
		{
			int i = name.IndexOf('(');
			return (i < 0 ? name : name.Substring(0, i)).Trim();
		}

		public static List<string> GetAllLanguages()
		{
			Load();
			return languages.ConvertAll(l => l.name);
		}

		public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
		{
			string code = CurrentLanguageCode;
			return Term != null && terms.TryGetValue(code, out var table) && table.TryGetValue(Term, out var text) ? text : null;
		}

		// Replaces each "{[NAME]}" with the value the first parameter manager knows for NAME.
		public static void ApplyLocalizationParams(ref string translation)
		{
			ApplyParams(ref translation, ParamManagers);
		}

		internal static void ApplyParams(ref string translation, IEnumerable<ILocalizationParamsManager> managers)
		{
			if (translation == null)
				return;
			int start = 0;
			while ((start = translation.IndexOf("{[", start)) >= 0)
			{
				int end = translation.IndexOf("]}", start);
				if (end < 0)
					break;
				string name = translation.Substring(start + 2, end - start - 2), value = null;
				foreach (var manager in managers)
					if ((value = manager.GetParameterValue(name)) != null)
						break;
				if (value == null)
				{
					start = end + 2;
					continue;
				}
				translation = translation.Substring(0, start) + value + translation.Substring(end + 2);
				start += value.Length;
			}
		}

		public static void LocalizeAll(bool Force = false)
		{
			foreach (var localize in Object.FindObjectsOfType<Localize>())
				localize.OnLocalize(Force);
		}

		public static void EnableChangingCultureInfo(bool bEnable)
		{
			changeCultureInfo = bEnable;
			ApplyCulture();
		}

		static void ApplyCulture()
		{
			if (changeCultureInfo)
				CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(CurrentLanguageCode);
		}
	}
}
