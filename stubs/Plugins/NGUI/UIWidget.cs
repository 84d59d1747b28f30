// Stand-in for NGUI 2.x widgets: UIWidget and the drawn kinds src uses (UILabel, UISprite, UISlicedSprite,
// UITexture), plus UIPanel. Nothing is drawn; each widget keeps the state the game sets and reads back.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;

	public int depth;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; mColor = c; }
	}

	// NGUI resizes the widget to its atlas sprite or texture; there is no art here, so the size stays.
	public virtual void MakePixelPerfect() { }

	// NGUI rebuilds the widget's geometry when it changed; nothing is drawn here.
	public void Update() { }
}

public class UILabel : UIWidget
{
	string mText = "";

	// As in NGUI, null leaves the text as it was.
	public string text
	{
		get { return mText; }
		set { if (value != null) mText = value; }
	}

	public Color effectColor = Color.black;
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UISlicedSprite : UISprite { }

public class UITexture : UIWidget
{
	Texture mTexture;

	// The material the widget draws; its texture is the widget's, unless one is set on the widget.
	public Material material;

	public Texture mainTexture
	{
		get { return mTexture != null || material == null ? mTexture : material.mainTexture; }
		set { mTexture = value; }
	}
}

public class UIPanel : MonoBehaviour
{
	// NGUI rebuilds the draw calls of the panel's widgets; there are none here.
	public void Refresh() { }
}
