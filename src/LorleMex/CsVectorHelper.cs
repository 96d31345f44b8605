using UnityEngine;

namespace LorleMex
{
	/// <summary>
	/// Copies of a vector with some components replaced; callable as static methods or as
	/// extensions.
	/// </summary>
	public static class CsVectorHelper
	{
		public static Vector3 ModifyX(this Vector3 vector, float x)
		{
			return new Vector3(x, vector.y, vector.z);
		}

		public static Vector3 ModifyY(this Vector3 vector, float y)
		{
			return new Vector3(vector.x, y, vector.z);
		}

		public static Vector3 ModifyXY(this Vector3 vector, float x, float y)
		{
			return new Vector3(x, y, vector.z);
		}
	}
}
