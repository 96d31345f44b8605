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
}
