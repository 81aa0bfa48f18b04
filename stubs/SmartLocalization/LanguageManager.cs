// Stand-in for the SmartLocalization asset: the language manager with the languages that the host
// registers; it takes the system language from the machine's current UI culture.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace SmartLocalization
{
	public class SmartCultureInfo
	{
		public string languageCode;
		public string englishName;
		public SmartCultureInfo(string languageCode, string englishName) { this.languageCode = languageCode; this.englishName = englishName; }
	}

	public class LanguageManager : MonoBehaviour
	{
		static LanguageManager instance;
		static readonly List<SmartCultureInfo> supported = new List<SmartCultureInfo>();

		/// <summary>The code of the language last changed to.</summary>
		public string currentLanguage = "";

		/// <summary>Made on first use, on an object of its own.</summary>
		public static LanguageManager Instance
		{
			get
			{
				if (!instance) instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
				return instance;
			}
		}

		/// <summary>Host: the languages the project ships.</summary>
		public static void SetSupportedLanguages(params SmartCultureInfo[] languages)
		{
			supported.Clear();
			supported.AddRange(languages);
		}

		public string GetSystemLanguageEnglishName()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			while (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture) culture = culture.Parent;
			return culture.EnglishName;
		}

		public List<SmartCultureInfo> GetSupportedLanguages() => new List<SmartCultureInfo>(supported);

		public void ChangeLanguage(string languageCode) => currentLanguage = languageCode;
	}
}
