/*
 * Every curve first turns t into a clamped fraction x of the span through Linear, then shapes x.
 * Functions holds the curves as delegates indexed by the values of Method, so a caller can pick a
 * curve by casting a Method to an int.
 */
using UnityEngine;

/// <summary>
/// Easing curves. Each takes a time t into a span of length d and gives the eased progress from
/// 0 to 1; t is clamped to the span, so before it gives 0 and after it gives 1.
/// </summary>
public static class Interpolation
{
	public delegate float Function(float t, float d);

	/// <summary>
	/// In the order of Functions.
	/// </summary>
	public enum Method
	{
		Linear = 0,
		ExponentialIn,
		ExponentialOut,
		ExponentialInOut,
		SinIn,
		SinOut,
		SinInOut,
		CubicIn,
		CubicOut,
		CubicInOut,
		QuadIn,
		QuadOut,
		QuadInOut,
	}

	/// <summary>
	/// Entries must stay in the same order as Method, because a Method value is used as the index.
	/// </summary>
	public static readonly Function[] Functions =
	{
		Linear,
		ExponentialIn,
		ExponentialOut,
		ExponentialInOut,
		SinIn,
		SinOut,
		SinInOut,
		CubicIn,
		CubicOut,
		CubicInOut,
		QuadIn,
		QuadOut,
		QuadInOut,
	};

	public static float Linear(float t, float d)
	{
		return Mathf.Clamp01(t / d);
	}

	public static float ExponentialIn(float t, float d)
	{
		float x = Linear(t, d);
		// The formula gives 2^-10, about 0.001, at x = 0, so the start is forced to exactly 0.
		return x <= 0.0f ? 0.0f : Mathf.Pow(2.0f, 10.0f * (x - 1.0f));
	}

	public static float ExponentialOut(float t, float d)
	{
		float x = Linear(t, d);
		// At x = 1 the formula gives 1 - 2^-10, so the end is forced to exactly 1.
		return x >= 1.0f ? 1.0f : 1.0f - Mathf.Pow(2.0f, -10.0f * x);
	}

	public static float ExponentialInOut(float t, float d)
	{
		float x = Linear(t, d);
		if (x <= 0.0f)
			return 0.0f;
		if (x >= 1.0f)
			return 1.0f;
		// Both halves meet at 0.5 when x = 0.5, since 2^0 = 1.
		if (x < 0.5f)
			return 0.5f * Mathf.Pow(2.0f, 20.0f * x - 10.0f);
		return 1.0f - 0.5f * Mathf.Pow(2.0f, -20.0f * x + 10.0f);
	}

	public static float SinIn(float t, float d)
	{
		return 1.0f - Mathf.Cos(Linear(t, d) * Mathf.PI * 0.5f);
	}

	public static float SinOut(float t, float d)
	{
		return Mathf.Sin(Linear(t, d) * Mathf.PI * 0.5f);
	}

	public static float SinInOut(float t, float d)
	{
		return 0.5f * (1.0f - Mathf.Cos(Linear(t, d) * Mathf.PI));
	}

	public static float CubicIn(float t, float d)
	{
		float x = Linear(t, d);
		return x * x * x;
	}

	public static float CubicOut(float t, float d)
	{
		// Shifting x down by 1 reuses the cube, so 0.5 gives -0.125 + 1 = 0.875.
		float x = Linear(t, d) - 1.0f;
		return x * x * x + 1.0f;
	}

	public static float CubicInOut(float t, float d)
	{
		float x = Linear(t, d);
		if (x < 0.5f)
			return 4.0f * x * x * x;
		// This maps the second half from [0.5, 1] to [-1, 0], so 0.75 gives 0.5 * -0.125 + 1 =
		// 0.9375.
		x = 2.0f * x - 2.0f;
		return 0.5f * x * x * x + 1.0f;
	}

	public static float QuadIn(float t, float d)
	{
		float x = Linear(t, d);
		return x * x;
	}

	public static float QuadOut(float t, float d)
	{
		float x = Linear(t, d);
		return x * (2.0f - x);
	}

	public static float QuadInOut(float t, float d)
	{
		float x = Linear(t, d);
		if (x < 0.5f)
			return 2.0f * x * x;
		// This mirrors QuadIn, so 0.75 gives 1 - 2 * 0.0625 = 0.875.
		x = 1.0f - x;
		return 1.0f - 2.0f * x * x;
	}
}
