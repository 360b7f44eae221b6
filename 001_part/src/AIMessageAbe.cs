/// <summary>
/// Implemented by objects that react to messages sent by Abe.
/// </summary>
public interface AIMessageAbe
{
	void AbeInterface(AbeMessage cAbeMessage);
}
