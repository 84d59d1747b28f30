// Stand-in for what the scene files hold for the screens, one file a group: the start, the main menu and the
// tutorial (Content/Shell.cs), the profile, options, store and daily reward (Content/Meta.cs), the workshop's
// upgrade, salvage and optimizer screens (Content/Workshop.cs).
public static partial class Scenes
{
	static partial void Screens(SceneContent scene)
	{
		Shell(scene);
		Meta(scene);
		Workshop(scene);
	}

	static partial void Shell(SceneContent scene);
	static partial void Meta(SceneContent scene);
	static partial void Workshop(SceneContent scene);
}
