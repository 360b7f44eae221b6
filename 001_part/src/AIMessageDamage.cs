/// <summary>
/// Implemented by everything that can be hurt; Messenger delivers TakeDamageMessage to it by name.
/// </summary>
public interface AIMessageDamage
{
	void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage);
}
