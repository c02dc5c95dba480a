using UnityEngine;

/// <summary>
/// Holds no logic; only the Unity lifecycle stubs exist.
/// </summary>
public class WhatsYourNameDialog : MonoBehaviour {


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
