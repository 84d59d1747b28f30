/*
 * Holds the target store platform, starting as GameConstants.PLATFORM_GOOGLE and changeable at
 * runtime, plus fixed app identifiers.
 */
using UnityEngine;

public class GamePlatform : MonoBehaviour
{
	public static string app_platform = GameConstants.PLATFORM_GOOGLE;
	public const string bundle_id = "com.brinerex.RainbowBots";
	public const string playhaven_app = "";
	public const string playhaven_secret = "";
}
