using UnityEngine;

/// <summary>
/// The animal's side of a stay in a building: HouseLogic seats it through AttachAnimal and lets it
/// out through ExitBuilding.
/// </summary>
public class InHouseAnimalBehaviour : MonoBehaviour
{
	private GameAnimal animal;

	void Awake()
	{
		animal = GetComponent<GameAnimal>();
	}

	public GameAnimal GetAnimal()
	{
		return animal;
	}

	/// <summary>
	/// hide: the animal went away from the building (with a bus, train or plane, or the building
	/// went); else it walks out.
	/// </summary>
	public void ExitBuilding(bool hide)
	{
		animal.LeaveBuilding(hide);
	}
}
