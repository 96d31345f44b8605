using UnityEngine;

public static class DebugHelper
{
	/// <summary>
	/// A debug line from origin along direction, length units long.
	/// </summary>
	public static void DrawVector(Vector3 origin, Vector3 direction, float length, Color color, float duration)
	{
		Debug.DrawLine(origin, origin + direction.normalized * length, color, duration);
	}
}
