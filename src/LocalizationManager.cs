using UnityEngine;

// The language the player chose (LanguageButton sets it and keeps it in DataKeys.LANGUAGE). The enum's names
// follow UnityEngine.SystemLanguage's, which LanguageButton matches by name; English (0) is the default.
public class LocalizationManager : MonoBehaviour
{
	public enum EvvoRoSystemLanguage
	{
		English,
		French,
		German,
		Russian,
		Spanish,
		Chinese_Traditional,
		Chinese_Simplified
	}

	public static LocalizationManager Instance;

	public EvvoRoSystemLanguage CurrentLanguage { get; set; }

	private void Awake()
	{
		Instance = this;
	}
}
