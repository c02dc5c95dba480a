using UnityEngine;

/// <summary>
/// A small busy mark shown while a request runs.
/// </summary>
public class Working : MonoBehaviour
{
	public static Working instance;

	public UIWidget mark;

	void Awake()
	{
		instance = this;
		mark.gameObject.SetActive(false);
	}

	public void SetWorking(bool working)
	{
		mark.gameObject.SetActive(working);
	}
}
