using System.Collections.Generic;
using UnityEngine;

public static class UnityObjectHelper
{
	/// <summary>
	/// The active objects of a type, as a list.
	/// </summary>
	public static List<T> FindObjectsByTypeAsList<T>() where T : Object
	{
		return new List<T>(Object.FindObjectsOfType<T>());
	}
}
