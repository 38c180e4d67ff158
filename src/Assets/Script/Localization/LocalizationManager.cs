// The game's texts: localization tables (Key column, one column per ELanguage) in the chosen language, kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;
using UnityEngine;

namespace Assets.Script.Localization
{
	public class LocalizationManager : Singleton<LocalizationManager>
	{
		// The index is the order of the language buttons in the settings (Panel_Settings.OnClickLanguages); the name is the table's column.
		public enum ELanguage
		{
			DEFAULT,
			CHINESE_SIMPLIFIED,
			FRENCH,
			ITALIAN,
			GERMAN,
			SPANISH,
			CHINESE_TRADITIONAL,
		}

		private const string TABLE_PATH = "Localization";
		private const string LANGUAGE_KEY = "Language";
		private const string KEY_COLUMN = "Key";

		// key -> text per language (index = (int)ELanguage, "" where the table has none)
		private readonly Dictionary<string, string[]> m_texts = new Dictionary<string, string[]>();

		public ELanguage LocalizationLanguage { get; set; }

		public LocalizationManager()
		{
			LocalizationLanguage = (ELanguage)PlayerPrefs.GetInt(LANGUAGE_KEY, (int)ELanguage.DEFAULT);
			LoadData(Resources.Load<TextAsset>(TABLE_PATH).text);
		}

		// Merges a table: its keys are added, or replace those loaded before.
		public void LoadData(string text)
		{
			CsvReaderAdapter csv = new CsvReaderAdapter(text, false);
			Array languages = Enum.GetValues(typeof(ELanguage));
			for (int row = 0; row < csv.BodyLineCount; row++)
			{
				string[] texts = new string[languages.Length];
				foreach (ELanguage language in languages)
				{
					texts[(int)language] = csv.GetString(language.ToString(), row);
				}
				m_texts[csv.GetString(KEY_COLUMN, row)] = texts;
			}
		}

		// The text in the current language, else in English; a key no table has comes back as is.
		public string GetText(string key)
		{
			string[] texts;
			if (!m_texts.TryGetValue(key, out texts))
			{
				return key;
			}
			string text = texts[(int)LocalizationLanguage];
			return text.Length > 0 ? text : texts[(int)ELanguage.DEFAULT].Length > 0 ? texts[(int)ELanguage.DEFAULT] : key;
		}

		// Switches the texts to the language and keeps the choice for the next start.
		public void OnUpdateLanguageSetting(ELanguage language)
		{
			LocalizationLanguage = language;
			PlayerPrefs.SetInt(LANGUAGE_KEY, (int)language);
			PlayerPrefs.Save();
			Debug.Log("[Localization] language " + language);
		}
	}
}
