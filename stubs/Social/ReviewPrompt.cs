// Stand-in for the store review prompt ReviewPrompt: there is no store to review in, so it never asks and has no state to keep in the settings stream.
public static class ReviewPrompt
{
	public static void IO()
	{
	}
}
