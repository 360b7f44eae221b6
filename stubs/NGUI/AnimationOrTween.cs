// Stand-in for NGUI's AnimationOrTween enums (Tasharen NGUI): play direction and what ActiveAnimation.Play does before and after playing.
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Forward = 1,
	}

	public enum EnableCondition
	{
		EnableThenPlay,
	}

	public enum DisableCondition
	{
		DoNotDisable,
		DisableAfterForward,
	}
}
