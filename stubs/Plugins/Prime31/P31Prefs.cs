// Stand-in for Prime31's P31Prefs (the iCloud key-value store): away from iOS it keeps its keys in PlayerPrefs,
// as Prime31's own fallback does.
using UnityEngine;

namespace Prime31
{
	public static class P31Prefs
	{
		public static void setFloat(string key, float value)
		{
			PlayerPrefs.SetFloat(key, value);
		}

		public static bool synchronize()
		{
			PlayerPrefs.Save();
			return true;
		}
	}
}
