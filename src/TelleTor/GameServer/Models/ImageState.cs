namespace TelleTor.GameServer.Models
{
	/// <summary>
	/// Read by name from the server's "State"; Pending when the server sends none.
	/// </summary>
	public enum ImageState
	{
		Pending,
		Approved,
	}
}
