/*
 * Component whose World method writes "Hello world" to the log; Start is empty.
 */
using UnityEngine;

public class Hello : UnityEngine.MonoBehaviour 
{
	void Start () {
	
	}
	
	public void World()
	{
		Debug.Log("Hello world");
	}
}
