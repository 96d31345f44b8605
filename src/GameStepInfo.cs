using UnityEngine;

/// <summary>
/// Marks a step object of a GameStepManager.
/// </summary>
public class GameStepInfo : MonoBehaviour
{
	public int id;
}
