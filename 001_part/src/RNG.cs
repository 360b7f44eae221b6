/// <summary>
/// The game's random byte: a whole number from 0 to 255, drawn from the engine's seedable
/// Random.
/// </summary>
public static class RNG
{
	public static int Generate()
	{
		return UnityEngine.Random.Range(0, 256);
	}
}
