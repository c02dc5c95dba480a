using UnityEngine;

/// <summary>
/// In prerender mode the background is drawn once into a texture and redrawn only when marked
/// dirty (while the background camera moves). Nothing is drawn here: the mark is only kept.
/// </summary>
public class OptimizedModeSettings : MonoBehaviour
{
	public static OptimizedModeSettings instance;

	public bool backgroundPrerenderMode = true;
	public bool prerenderedBackgroundDirty = true;

	void Awake()
	{
		instance = this;
	}

	public void SetPrerenderedBackgroundDirty()
	{
		prerenderedBackgroundDirty = true;
	}
}
