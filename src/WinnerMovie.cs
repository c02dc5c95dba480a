/*
 * Declares MovieTexture2, whose Play method is empty, and WinnerMovie, which only holds a
 * reference to one.
 */
using UnityEngine;

public class MovieTexture2 : MonoBehaviour
{
	public void Play()
	{
		
	}
}

public class WinnerMovie : MonoBehaviour {

	public MovieTexture2 movTex;
}
