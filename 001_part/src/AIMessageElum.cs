/// <summary>
/// Implemented by objects that react to messages sent by Elum.
/// </summary>
public interface AIMessageElum
{
	void ElumInterface(ElumMessage cElumMessage);
}
