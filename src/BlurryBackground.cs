using UnityEngine;

/// <summary>
/// The blur over the background behind the menus; switching the component off drops the blur.
/// </summary>
public class BlurryBackground : MonoBehaviour
{
	public static BlurryBackground instance;

	void Awake()
	{
		instance = this;
	}

	public void SetBlurryBackgroundDisabled()
	{
		enabled = false;
	}
}
