/*
 * Cycles the game language through the fixed m_languages list and shows the matching flag on a
 * material. Awake picks the saved language, or on first run the system language, writes it back to
 * KeychainPrefs and sets the flag. Start then hands it to LocalizationManager, which Awake does
 * not touch. Click advances to the next list entry, wrapping to the start, saves it and applies it
 * at once.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour
{
	
	public Material flagMat;
	public Texture2D englishTexture;
	public Texture2D frenchTexture;
	public Texture2D russianTexture;
	public Texture2D germanTexture;
	public Texture2D spanishTexture;
	public Texture2D chineseTexture;
	private int m_updatesCount;
	private LocalizationManager.EvvoRoSystemLanguage m_currentLanguage;
	
	private void Awake()
	{
		// if no language is saved yet we select the system language.
		if (!KeychainPrefs.HasKey(DataKeys.LANGUAGE))
		{
			// If the system language matches no entry, m_currentLanguage keeps its default enum
			// value, and that value is still saved below.
			SystemLanguage sysLang = Application.systemLanguage;
			foreach (LocalizationManager.EvvoRoSystemLanguage language in m_languages)
			{
				// Matching compares enum names as strings, so only identically spelled names
				// match, e.g. English with English.
				if (sysLang.ToString() == language.ToString())
				{
					m_currentLanguage = language;
				}
			}
		}
		else
		{
			m_currentLanguage = GetLanguage();
		}
		
		// Written in both branches, so the key exists from the first Awake onward.
		KeychainPrefs.SetString(DataKeys.LANGUAGE, m_currentLanguage.ToString());

		Debug.Log("LanguageButton.Awake - language set to " + m_currentLanguage);
		
		SetFlag();
	}

	void Start()
	{
		LocalizationManager.Instance.CurrentLanguage = m_currentLanguage;
	}
	
	/// <summary>
	/// Tries the saved string first, then the system language, and otherwise falls back to
	/// Chinese_Traditional.
	/// </summary>
	public static LocalizationManager.EvvoRoSystemLanguage GetLanguage()
	{
		string currentSavedLanguage = KeychainPrefs.GetString(DataKeys.LANGUAGE);

		foreach (LocalizationManager.EvvoRoSystemLanguage language in m_languages)
		{
			if (currentSavedLanguage == language.ToString())
			{
				return language;
			}
		}
		
		foreach (LocalizationManager.EvvoRoSystemLanguage language in m_languages)
		{
			if (Application.systemLanguage.ToString() == language.ToString())
			{
				return language;
			}
		}

		Debug.Log ("JC!");
		return LocalizationManager.EvvoRoSystemLanguage.Chinese_Traditional;
	}
	
	private void Update()
	{
	}
	
	private void Click()
	{
		int currentLanguageIndex = 0;
		
		// first loop goes through our languages and gets the index of our current one 
		// thats because our m_languages array doesnt contain ALL the languages
		bool languageFound = false;
		foreach (LocalizationManager.EvvoRoSystemLanguage language in m_languages)
		{
			if (m_currentLanguage == language)
			{
				languageFound = true;
				break;
			}

			currentLanguageIndex++;
		}
		
		// if our language isnt in the array then we're done
		if (!languageFound)
		{
			return;
		}
		
		// Wrap example: with seven entries, Chinese_Simplified at index 6 gives 7, which resets to
		// 0 (English).
		int nextLanguageIndex = currentLanguageIndex + 1;

		if (nextLanguageIndex >= m_languages.Length)
		{
			nextLanguageIndex = 0;
		}
		
		// and then we just increment, and wrap
		m_currentLanguage = m_languages[nextLanguageIndex];
		KeychainPrefs.SetString(DataKeys.LANGUAGE, m_currentLanguage.ToString());
		// Persists immediately, whereas Awake sets the key without calling Save.
		KeychainPrefs.Save(false);

		LocalizationManager.Instance.CurrentLanguage = m_currentLanguage;
		Debug.Log("change to " + m_currentLanguage);
		SetFlag();
	}
	
	/// <summary>
	/// Both Chinese variants share one flag; a language with no branch here leaves the material's
	/// texture unchanged.
	/// </summary>
	private void SetFlag()
	{
		if (m_currentLanguage == LocalizationManager.EvvoRoSystemLanguage.English)
		{
			flagMat.mainTexture = englishTexture;
		}
		else if (m_currentLanguage == LocalizationManager.EvvoRoSystemLanguage.French)
		{
			flagMat.mainTexture = frenchTexture;
		}
		else if (m_currentLanguage == LocalizationManager.EvvoRoSystemLanguage.Russian)
		{
			flagMat.mainTexture = russianTexture;
		}
		else if (m_currentLanguage == LocalizationManager.EvvoRoSystemLanguage.German)
		{
			flagMat.mainTexture = germanTexture;
		}
		else if (m_currentLanguage == LocalizationManager.EvvoRoSystemLanguage.Spanish)
		{
			flagMat.mainTexture = spanishTexture;
		}
		else if (m_currentLanguage == LocalizationManager.EvvoRoSystemLanguage.Chinese_Traditional)
		{
			flagMat.mainTexture = chineseTexture;
		}
		else if (m_currentLanguage == LocalizationManager.EvvoRoSystemLanguage.Chinese_Simplified)
		{
			flagMat.mainTexture = chineseTexture;
		} 

	}
	
	/// <summary>
	/// The order sets the cycle Click walks through; the array is static and shared by GetLanguage
	/// and every button.
	/// </summary>
	public static LocalizationManager.EvvoRoSystemLanguage[] m_languages = new LocalizationManager.EvvoRoSystemLanguage[]
	{
		LocalizationManager.EvvoRoSystemLanguage.English, 
		LocalizationManager.EvvoRoSystemLanguage.French, 
		LocalizationManager.EvvoRoSystemLanguage.German, 
		LocalizationManager.EvvoRoSystemLanguage.Russian, 
		LocalizationManager.EvvoRoSystemLanguage.Spanish, 
		LocalizationManager.EvvoRoSystemLanguage.Chinese_Traditional, 
		LocalizationManager.EvvoRoSystemLanguage.Chinese_Simplified
	};
}
