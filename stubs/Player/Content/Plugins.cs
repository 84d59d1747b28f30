// Scene content for the plug-ins (stands in for the SDK objects of the Splash scene file): YerdyHandler,
// BrinerexAdsManager and UnibillHelper sit in Splash; each keeps itself across scene loads (DontDestroyOnLoad in
// its Awake) and a second copy, when Splash loads again, removes itself.
public static partial class Scenes
{
	static partial void Plugins(SceneContent scene)
	{
		if (scene.Name != Splash)
			return;
		scene.Add(typeof(YerdyHandler));
		scene.Add(typeof(BrinerexAdsManager));
		scene.Add(typeof(UnibillHelper));
	}
}
