/// <summary>
/// The kind of throwable a level hands out (LevelSettings.PickUpType).
/// </summary>
public enum ePickUpType
{
	Rock = 0,
	Meat,
	Grenade,
}
