using UnityEngine;

/// <summary>
/// Clears the anchors of the target widget and disables itself, either on start or on the first update in play mode.
/// </summary>

public class UIDisableAnchors : MonoBehaviour
{
	/// <summary>
	/// Widget whose anchors are cleared.
	/// </summary>

	public UIWidget target;

	/// <summary>
	/// Whether the anchors should be cleared on start.
	/// </summary>

	public bool disableOnStart = false;

	/// <summary>
	/// Whether the anchors should be cleared on the first update.
	/// </summary>

	public bool disableOnFirstUpdate = false;

	/// <summary>
	/// Not read anywhere in this class.
	/// </summary>
	public bool ignoreInEditMode = false;


	void Start ()
	{
		if (disableOnStart) Disable();
	}


	void Update ()
	{
		if (Application.isPlaying && disableOnFirstUpdate) Disable();
	}

	/// <summary>
	/// Does nothing outside play mode. The typed null variable picks the SetAnchor(Transform)
	/// overload, which clears the anchor.
	/// </summary>
	void Disable ()
	{
		if (Application.isPlaying)
		{
			Transform t = null;
			// The component then disables itself, so Update no longer calls Disable.
			target.SetAnchor(t);
			enabled = false;
		}
	}
}
