using UnityEngine;

public class RSMath {

	// angle of the vector (x, y) in degrees, from -180 to 180, or from 0 to 360 when positive
	public static float GetAngle(float x, float y, bool positive = false)
	{
		float angle = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
		if (positive && angle < 0) angle += 360f;
		return angle;
	}

	public static float Cos(float degrees)
	{
		return Mathf.Cos(degrees * Mathf.Deg2Rad);
	}

	public static float Sin(float degrees)
	{
		return Mathf.Sin(degrees * Mathf.Deg2Rad);
	}

	// where value lies between min and max, from 0 to 1
	public static float ProgressInIntervall(float value, float min, float max)
	{
		return Mathf.Clamp01((value - min) / (max - min));
	}
}
