namespace TelleTor.GameServer
{
	public delegate void DefaultAction();
	public delegate void DefaultError(Error error);
	public delegate void DefaultInputAction<T>(T defaultObject);
}
