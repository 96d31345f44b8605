using UnityEngine;

/// <summary>
/// Until the recipe book comes (CombinationPanel.cs is still off the build): the panel's input gate
/// that the city's buttons and painter ask. No book is on screen, so it is never open. The book's
/// issue deletes this file.
/// </summary>
public class CombinationPanel : MonoBehaviour
{
	private static CombinationPanel instance;

	public static CombinationPanel GetInstance()
	{
		return instance;
	}

	private void Awake()
	{
		instance = this;
	}

	public bool IsOpen()
	{
		return false;
	}
}
