/// <summary>
/// The kind of object a GroupOptimizationItem switches on and off.
/// </summary>
public enum GroupOptimizationType
{
	None = 0,
	ChantBird,
	ChantFlies,
}
