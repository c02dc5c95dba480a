namespace TelleTor.GameServer
{
	// The callbacks of the server calls: success without and with a result, and failure.
	public delegate void DefaultAction();
	public delegate void DefaultError(Error error);
	public delegate void DefaultInputAction<T>(T defaultObject);
}
