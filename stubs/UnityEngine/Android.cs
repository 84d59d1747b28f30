// Stand-in for the Unity engine: the Android Java bridge (AndroidJavaObject, AndroidJNI). There is no Java here, so
// the calls src makes are answered from this machine: the app's id and version from the game assembly, the language
// and country from the current culture; every other call (notifications) is logged. Nothing here throws.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaObject " + className + "." + methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a ?? "null")) + ")");
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			object answer;
			try
			{
				answer = Answer(methodName);
			}
			catch (Exception)
			{
				answer = null;
			}
			if (answer is ReturnType typed)
				return typed;
			Call(methodName, args);
			return default(ReturnType);
		}

		static object Answer(string methodName)
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			bool invariant = culture.TwoLetterISOLanguageName == "iv";
			switch (methodName)
			{
				case "getAppID":
					return Application.GameAssembly.GetName().Name;
				case "getAppVersion":
					return Application.version;
				case "getLanguage":
					return invariant ? "en" : culture.TwoLetterISOLanguageName;
				case "getCountry":
					return invariant || culture.IsNeutralCulture ? "US" : new RegionInfo(culture.Name).TwoLetterISORegionName;
				default:
					return null;
			}
		}

		public void Dispose()
		{
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			return 0;
		}
	}
}
