using System.Collections.Generic;
using UnityEngine;

public static class UnityObjectHelper
{
	/// <summary>
	/// The first active object of a type, or null when there is none.
	/// </summary>
	public static T FindObjectByType<T>() where T : Object
	{
		return Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// The active objects of a type.
	/// </summary>
	public static T[] FindObjectsByType<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>();
	}

	/// <summary>
	/// The active objects of a type, as a list.
	/// </summary>
	public static List<T> FindObjectsByTypeAsList<T>() where T : Object
	{
		return new List<T>(Object.FindObjectsOfType<T>());
	}
}
