// Stand-in for NGUI's UIRect, UIWidget, UILabel, UISprite, UITexture and UIPanel; written from the game's callers.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int height = 100;
	[SerializeField] Transform anchor;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// A null target clears the anchor.
	public void SetAnchor(Transform t)
	{
		anchor = t;
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public Color effectColor = Color.black;
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}

public class UITexture : UIWidget
{
	public Texture2D mainTexture;
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}
