// Scene content for progress and economy (stands in for what the MainGame scene file holds for them): the store
// button prefab (a SimpleStoreItemButton, with its labels and frame) and the two power icons of the profile.
using UnityEngine;

public static partial class Scenes
{
	static partial void Progress(SceneContent scene)
	{
		if (scene.Name != MainGame)
			return;
		GameObject button = scene.Prefab("StoreButton");
		button.AddComponent<SimpleStoreItemButton>();
		scene.Get<StorePanel>().storeButtonPrefab = button;

		ProfileEditPanel profile = scene.Get<ProfileEditPanel>();
		profile.powerIcon = new UISprite[2];
		for (int i = 0; i < profile.powerIcon.Length; i++)
			profile.powerIcon[i] = scene.Child(profile.gameObject, "powerIcon" + i).AddComponent<UISprite>();
	}
}
