/// <summary>
/// Implemented by objects that react to messages sent by a Slig.
/// </summary>
public interface AIMessageSlig
{
	void SligInterface(SligMessage cSligMessage);
}
