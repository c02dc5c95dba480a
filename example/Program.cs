// The start: plays the part of Unity loading the game's scene, then runs the player console.
public static class Program
{
	public static void Main()
	{
		Player.Run(SceneBuilder.Build);
	}
}
