// The start's `screen` command (stands in for looking at the device): prints, one a line, every active UILabel as
// "PATH: TEXT", then every active UISprite as "[sprite] PATH: SPRITENAME" and UITexture as "[texture] PATH: TEXTURE";
// an object scaled to nothing (a popup before its tween) shows nothing.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ScreenText
{
	public static void Print(TextWriter output)
	{
		List<string> pictures = new List<string>();
		foreach (GameObject root in Engine.RootObjects)
			Visit(root.transform, root.name, output, pictures);
		foreach (string line in pictures)
			output.WriteLine(line);
		output.Flush();
	}

	static void Visit(Transform t, string path, TextWriter output, List<string> pictures)
	{
		if (!t.gameObject.activeSelf || t.localScale == Vector3.zero)
			return;
		UILabel label = t.GetComponent<UILabel>();
		if (label != null && label.enabled)
			output.WriteLine(path + ": " + label.text.Replace("\r", "").Replace("\n", "\\n"));
		UISprite sprite = t.GetComponent<UISprite>();
		if (sprite != null && sprite.enabled)
			pictures.Add("[sprite] " + path + ": " + sprite.spriteName);
		UITexture texture = t.GetComponent<UITexture>();
		if (texture != null && texture.enabled)
			pictures.Add("[texture] " + path + ": " + (texture.mainTexture != null ? texture.mainTexture.name : ""));
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			Visit(child, path + "/" + child.name, output, pictures);
		}
	}
}
