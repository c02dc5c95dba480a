using UnityEngine;

/// <summary>
/// Keeps its camera's aspect matched to the screen; the background asks for it before each
/// redraw.
/// </summary>
public class CameraHelper : MonoBehaviour
{
	public void PrepareToFixAspect()
	{
		GetComponent<Camera>().aspect = (float)Screen.width / Screen.height;
	}
}
