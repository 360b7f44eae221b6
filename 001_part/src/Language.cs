/// <summary>
/// The languages the game has text for; App.Awake picks one from the system language.
/// </summary>
public enum Language
{
	English,
	French,
	Italian,
	German,
	Spanish,
	Russian,
	Polish,
	Turkish,
	BrazilianPortuguese,
	Japanese
}
