using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// An animal of the city. AnimalsView lets it appear on visible cells; it walks from cell to cell,
/// goes into buildings that take animals and comes out again, and rides boats and ride-on
/// vehicles.
/// </summary>
public class GameAnimal : MonoBehaviour
{
	public enum State
	{
		None, // Off map
		Idle, // Standing on its cell
		Walking,
		EnterBuilding, // Walking into the building on the target cell
		InBuilding,
		Riding // On a boat or a ride-on vehicle
	}

	private static List<GameAnimal> allAnimals = new List<GameAnimal>();

	public float normalScale = 1f;
	public float speed = 0.5f;

	private State state = State.None;
	private bool isPresent;
	private Transform ownTransform;
	private GameAnimalAnimator animator;
	private InHouseAnimalBehaviour inHouse;
	private MapCell currentCell;
	/// <summary>
	/// The building it is in or walking into.
	/// </summary>
	private House building;

	public static ReadOnlyCollection<GameAnimal> GetAllAnimals()
	{
		return allAnimals.AsReadOnly();
	}

	void Awake()
	{
		ownTransform = transform;
		animator = GetComponentInChildren<GameAnimalAnimator>();
		inHouse = GetComponent<InHouseAnimalBehaviour>();
		allAnimals.Add(this);
	}

	public GameAnimalAnimator GetAnimator() { return animator; }
	public Transform GetTransform() { return ownTransform; }
	public MapCell GetCurrentCell() { return currentCell; }
	public bool IsPresent() { return isPresent; }
	public State GetState() { return state; }

	/// <summary>
	/// Stands on the cell's centre; walk: it sets off at once, else it stands still.
	/// </summary>
	public void AppearAt(MapCell cell, bool walk)
	{
		if (isPresent)
		{
			Hide();
		}
		isPresent = true;
		currentCell = cell;
		ownTransform.position = cell.center;
		state = walk ? State.Walking : State.Idle;
	}

	public void Hide()
	{
		if (state == State.InBuilding)
		{
			LeaveSeat();
		}
		ownTransform.parent = null;
		ownTransform.localScale = Vector3.one * normalScale;
		ownTransform.position = new Vector3(0, 10000, 0);
		currentCell = null;
		building = null;
		state = State.None;
		isPresent = false;
	}

	public void NotifyBuildingChanged(MapCell cell)
	{
	}

	public void SwitchToState(State newState, MapCell cell, Vector3 position)
	{
		state = newState;
	}

	/// <summary>
	/// Sits in the building at once, wherever it was.
	/// </summary>
	public void ImmediateAppearAtBuilding(House house)
	{
		AppearAt(house.GetCurrentCell(), false);
		EnterBuilding(house);
	}

	void EnterBuilding(House house)
	{
		building = house;
		state = State.InBuilding;
		Debug.Log("Animal: " + name + " goes into " + house.buildingType + " at (" + currentCell.xIndex + ", " + currentCell.yIndex + ")");
		house.GetLogic().AttachAnimal(inHouse);
	}

	/// <summary>
	/// From InHouseAnimalBehaviour.ExitBuilding.
	/// </summary>
	public void LeaveBuilding(bool hide)
	{
		if (state != State.InBuilding)
		{
			return;
		}
		LeaveSeat();
		Debug.Log("Animal: " + name + " leaves " + building.buildingType + (hide ? " and goes away" : " on foot"));
		ownTransform.parent = null;
		ownTransform.localScale = Vector3.one * normalScale;
		building = null;
		if (hide)
		{
			Hide();
		}
		else
		{
			AppearAt(currentCell, true);
		}
	}

	void LeaveSeat()
	{
		foreach (AnimalAttachPoint point in building.GetLogic().GetAttachPoints())
		{
			if (point.animal == this)
			{
				point.animal = null;
			}
		}
	}

	void OnDestroy()
	{
		allAnimals.Remove(this);
	}
}
