/*
 * Each float function turns elapsedTime / duration into a fraction t and returns start plus (end -
 * start) shaped by a curve, giving start at elapsed 0 and end at elapsed duration. They don't
 * clamp t, so times beyond duration extrapolate the curve, and a zero duration gives infinity or
 * NaN. Only LinearTween clamps, through Color.Lerp.
 */
using UnityEngine;

// Easing from start to end over duration, at elapsedTime.
public class RSLerp {

	public static float EaseInCubic(float start, float end, float elapsedTime, float duration)
	{
		float t = elapsedTime / duration;
		return (end - start) * t * t * t + start;
	}

	public static float EaseOutCubic(float start, float end, float elapsedTime, float duration)
	{
		// t runs from -1 to 0, so t³ + 1 runs from 0 to 1, moving fastest at the start.
		float t = elapsedTime / duration - 1f;
		return (end - start) * (t * t * t + 1f) + start;
	}

	public static float EaseInOutCubic(float start, float end, float elapsedTime, float duration)
	{
		float t = elapsedTime / (duration / 2f);
		// The first half eases in over half the distance: at a quarter of duration t is 0.5 and
		// the result is start + (end - start) / 16. The second half mirrors this as t - 2 goes
		// from -1 up to 0.
		if (t < 1f) return (end - start) / 2f * t * t * t + start;
		t -= 2f;
		return (end - start) / 2f * (t * t * t + 2f) + start;
	}

	public static float EaseOutQuad(float start, float end, float elapsedTime, float duration)
	{
		float t = elapsedTime / duration;
		return -(end - start) * t * (t - 2f) + start;
	}

	public static float EaseInOut(float start, float end, float elapsedTime, float duration)
	{
		return -(end - start) / 2f * (Mathf.Cos(Mathf.PI * elapsedTime / duration) - 1f) + start;
	}

	public static float EaseOutBounce(float start, float end, float elapsedTime, float duration)
	{
		float t = elapsedTime / duration;
		float c = end - start;
		// Four parabolic arcs, each ending at the full distance. For example, t 0.5 falls in the
		// second arc, becomes 0.5 - 1.5 / 2.75 ≈ -0.045, and gives start + 0.766 (end - start).
		if (t < 1f / 2.75f) return c * (7.5625f * t * t) + start;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return c * (7.5625f * t * t + 0.75f) + start; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return c * (7.5625f * t * t + 0.9375f) + start; }
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + start;
	}

	public static Color LinearTween(Color start, Color end, float elapsedTime, float duration)
	{
		// Color.Lerp clamps its fraction, so past duration the colour stays at end.
		return Color.Lerp(start, end, elapsedTime / duration);
	}
}
