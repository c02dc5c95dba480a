/*
 * MonoBehaviour with empty lifecycle methods and a static ReportError hook that takes an error
 * code and a description.
 */
using UnityEngine;

public class FlurryHooks : MonoBehaviour
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
	
	public static void ReportError(int errCode, string errorDesc)
	{
	}
}
