/*
 * Reads the app ID, app version, language and country from the Android side. Each getter calls the
 * Java method of the same name on one binding object, which is created when the class is first
 * used.
 */
using UnityEngine;

namespace FLU
{
	public static class Platform
	{
		private static AndroidJavaObject androidBinding;

		static Platform()
		{
			// The current thread is attached to the JVM before the Java object is constructed.
			AndroidJNI.AttachCurrentThread();

			androidBinding = new AndroidJavaObject("com.brinerex.FLU.FLUBinding");
		}

		public static string getAppID()
		{
			return androidBinding.Call<string>("getAppID");
		}
		
		public static string getAppVersion()
		{
			return androidBinding.Call<string>("getAppVersion");
		}
		
		public static string getLanguage()
		{
			return androidBinding.Call<string>("getLanguage");
		}
		
		public static string getCountry()
		{
			return androidBinding.Call<string>("getCountry");
		}
	}
}
