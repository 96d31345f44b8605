using UnityEngine;

public static class Vector3Helper
{
	/// <summary>
	/// A copy of v with x replaced.
	/// </summary>
	public static Vector3 ModifyX(this Vector3 v, float x)
	{
		v.x = x;
		return v;
	}

	/// <summary>
	/// A copy of v with y replaced.
	/// </summary>
	public static Vector3 ModifyY(this Vector3 v, float y)
	{
		v.y = y;
		return v;
	}

	/// <summary>
	/// v scaled so its length lies between min and max; a zero vector stays zero.
	/// </summary>
	public static Vector3 ClampMagnitude(Vector3 v, float min, float max)
	{
		float magnitude = v.magnitude;
		if (magnitude < min)
		{
			return v.normalized * min;
		}
		if (magnitude > max)
		{
			return v.normalized * max;
		}
		return v;
	}

	/// <summary>
	/// v without its component along the frame's local y axis.
	/// </summary>
	public static Vector3 FlattenY(Vector3 v, Matrix4x4 frame)
	{
		Vector3 local = frame.inverse.MultiplyVector(v);
		local.y = 0;
		return frame.MultiplyVector(local);
	}
}
