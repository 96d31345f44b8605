using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

/// <summary>
/// An animal of the city. AnimalsView lets it appear on visible cells; it walks from cell centre to
/// cell centre on the map view's updates, as its AnimalPathPlanner picks them, goes into buildings
/// that take animals and comes out again, and rides boats and ride-on vehicles for a few cells.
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

	/// <summary>
	/// Cells ridden before the animal gets off, and seconds on foot before it rides again.
	/// </summary>
	private const int RideCells = 3;
	private const float RidePause = 10f;

	private static List<GameAnimal> allAnimals = new List<GameAnimal>();

	public float normalScale = 1f;
	public float speed = 0.5f;

	private State state = State.None;
	private bool isPresent;
	private Transform ownTransform;
	private GameAnimalAnimator animator;
	private InHouseAnimalBehaviour inHouse;
	private AnimalPathPlanner pathPlanner;
	/// <summary>
	/// The building it is in or walking into.
	/// </summary>
	private House building;
	private Vehicle ride;
	private int rideCells;
	private float nextRideTime;

	public static ReadOnlyCollection<GameAnimal> GetAllAnimals()
	{
		return allAnimals.AsReadOnly();
	}

	void Awake()
	{
		ownTransform = transform;
		animator = GetComponentInChildren<GameAnimalAnimator>();
		inHouse = GetComponent<InHouseAnimalBehaviour>();
		pathPlanner = new AnimalPathPlanner(ownTransform, this);
		allAnimals.Add(this);
	}

	void Start()
	{
		MapView.GetInstance().onUpdate += OnMapViewUpdate;
		AnimalsView.GetInstance().AddAnimal(this);
	}

	public GameAnimalAnimator GetAnimator() { return animator; }
	public Transform GetTransform() { return ownTransform; }
	public bool IsPresent() { return isPresent; }
	public State GetState() { return state; }

	/// <summary>
	/// On a ride, the ride's cell.
	/// </summary>
	public MapCell GetCurrentCell()
	{
		return ride != null ? ride.GetCurrentCell() : pathPlanner.GetCurrentCell();
	}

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
		ownTransform.localScale = Vector3.one * normalScale;
		ownTransform.position = cell.center;
		ownTransform.rotation = cell.rotation;
		pathPlanner.ResetAt(cell);
		if (walk)
		{
			SwitchToState(State.Walking, cell, Vector3.zero);
		}
		else
		{
			state = State.Idle;
			animator.Play(GameAnimalAnimator.AnimationType.Idle);
		}
	}

	/// <summary>
	/// Leaves its seat or ride, poofs away and waits far above the map.
	/// </summary>
	public void Hide()
	{
		if (state == State.InBuilding)
		{
			LeaveSeat();
		}
		if (ride != null)
		{
			GetOff().Hide();
		}
		ownTransform.parent = null;
		pathPlanner.TakeOffMap();
		if (isPresent)
		{
			PoofAwayParticles.GetInstance().ShowAt(ownTransform.position, ownTransform.up);
		}
		ownTransform.localScale = Vector3.one * normalScale;
		ownTransform.position = new Vector3(0, 10000, 0);
		building = null;
		state = State.None;
		isPresent = false;
	}

	/// <summary>
	/// A building changed on or near its cells: it goes when its building went or its way closed.
	/// Riding, the ride sees to it.
	/// </summary>
	public void NotifyBuildingChanged(MapCell cell)
	{
		if (!isPresent || state == State.Riding)
		{
			return;
		}
		if (state == State.InBuilding || state == State.EnterBuilding)
		{
			MapCell buildingCell = state == State.InBuilding ? pathPlanner.GetCurrentCell() : pathPlanner.GetTargetCell();
			if (buildingCell.buildingMainCell.building != building)
			{
				Hide();
			}
		}
		else if (!pathPlanner.CheckPathValid())
		{
			Hide();
		}
	}

	/// <summary>
	/// Walking: sets off from the cell (position, unless zero, is where it stands). EnterBuilding:
	/// walks into the building on the cell.
	/// </summary>
	public void SwitchToState(State newState, MapCell cell, Vector3 position)
	{
		if (position != Vector3.zero)
		{
			ownTransform.position = position;
		}
		switch (newState)
		{
		case State.Walking:
			pathPlanner.ResetAt(cell);
			state = State.Walking;
			ChooseNextTarget();
			break;
		case State.EnterBuilding:
			building = cell.buildingMainCell.building;
			pathPlanner.SetNextTarget(cell);
			state = State.EnterBuilding;
			animator.Play(GameAnimalAnimator.AnimationType.Walk);
			break;
		default:
			state = newState;
			break;
		}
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
		MapCell cell = pathPlanner.GetCurrentCell();
		Debug.Log("Animal: " + name + " goes into " + house.buildingType + " at " + cell);
		house.GetLogic().AttachAnimal(inHouse);
	}

	/// <summary>
	/// From InHouseAnimalBehaviour.ExitBuilding: hide, it went away (with a ride, or the building
	/// went); else it walks out.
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
		state = State.Idle;
		if (hide)
		{
			Hide();
		}
		else
		{
			ownTransform.position = pathPlanner.GetCurrentCell().center;
			SwitchToState(State.Walking, pathPlanner.GetCurrentCell(), Vector3.zero);
		}
	}

	void LeaveSeat()
	{
		foreach (AnimalAttachPoint point in building.GetLogic().GetAttachPoints())
		{
			if (point.animal == this)
			{
				point.animal = null;
				point.animation.Stop();
			}
		}
	}

	void OnMapViewUpdate(int newStartColumn, int newEndColumn, int changedStart, int changedEnd, MapView.MapViewEventType eventType)
	{
		if (isPresent && (state == State.Walking || state == State.EnterBuilding))
		{
			WalkingUpdate(newStartColumn);
		}
	}

	/// <summary>
	/// Walks toward the target cell's centre; there it goes in, or takes the next target.
	/// </summary>
	void WalkingUpdate(int startColumn)
	{
		MapCell target = pathPlanner.GetTargetCell();
		Vector3 delta = target.center - ownTransform.position;
		float step = speed * Time.deltaTime;
		if (delta.magnitude > step)
		{
			ownTransform.position += delta.normalized * step;
			ownTransform.rotation = Quaternion.LookRotation(delta, target.up);
			return;
		}

		ownTransform.position = target.center;
		if (state == State.EnterBuilding)
		{
			pathPlanner.ResetAt(target);
			EnterBuilding(building);
		}
		else
		{
			ChooseNextTarget(startColumn);
		}
	}

	void ChooseNextTarget()
	{
		int start, end;
		MapView.GetInstance().GetColumnsInView(out start, out end);
		ChooseNextTarget(start);
	}

	/// <summary>
	/// Into a building that takes animals it walks in; onto water it takes a boat; onto a road it
	/// takes a ride-on vehicle when one is free.
	/// </summary>
	void ChooseNextTarget(int startColumn)
	{
		pathPlanner.ChooseNextTarget(startColumn);
		MapCell current = pathPlanner.GetCurrentCell();
		MapCell target = pathPlanner.GetTargetCell();
		if (target == current)
		{
			animator.Play(GameAnimalAnimator.AnimationType.Idle);
			return;
		}

		if (AnimalPathPlanner.TakesAnimals(target))
		{
			SwitchToState(State.EnterBuilding, target, Vector3.zero);
			return;
		}

		animator.Play(GameAnimalAnimator.AnimationType.Walk);
		if (target.trafficType == MapCell.TrafficType.Boat)
		{
			AnimalBoat boat = AnimalBoat.TryClaim();
			if (boat != null)
			{
				GetOn(boat, target, boat.GetAttachPoint(), boat.GetAnimalAnimationType());
			}
		}
		else if (target.trafficType == MapCell.TrafficType.Road && Time.time >= nextRideTime && AnimalVehicle.IsAvailable()
			&& AnimalPathPlanner.HasWayOn(target, MapCell.TrafficType.Road))
		{
			AnimalVehicle vehicle = AnimalVehicle.TryClaim();
			GetOn(vehicle, target, vehicle.GetAttachPoint(), vehicle.GetAnimalAnimationType());
		}
	}

	/// <summary>
	/// The ride appears on the cell and the animal sits on its attach point.
	/// </summary>
	void GetOn(Vehicle vehicle, MapCell cell, Transform attachPoint, GameAnimalAnimator.AnimationType animationType)
	{
		vehicle.AppearAt(cell);
		if (!vehicle.IsPresent())
		{
			return;
		}
		Debug.Log("Animal: " + name + " rides " + vehicle.name + " from " + cell);
		pathPlanner.TakeOffMap();
		ride = vehicle;
		rideCells = 0;
		state = State.Riding;
		ownTransform.parent = attachPoint;
		ownTransform.localPosition = Vector3.zero;
		ownTransform.localRotation = Quaternion.identity;
		animator.Play(animationType);
		ride.onArrivedAtCell += OnRideArrivedAtCell;
		ride.onDissappear += OnRideDissappear;
	}

	Vehicle GetOff()
	{
		Vehicle vehicle = ride;
		ride.onArrivedAtCell -= OnRideArrivedAtCell;
		ride.onDissappear -= OnRideDissappear;
		ride = null;
		ownTransform.parent = null;
		nextRideTime = Time.time + RidePause;
		return vehicle;
	}

	/// <summary>
	/// After a few cells it gets off onto open ground next to the ride, or where a road goes on.
	/// </summary>
	void OnRideArrivedAtCell(MapCell cell)
	{
		rideCells++;
		if (rideCells < RideCells)
		{
			return;
		}
		MapCell land = cell.trafficType == MapCell.TrafficType.Road ? cell : MapCellHelper.FindValidCellAround(cell, CanLandOn, false);
		if (land == null)
		{
			return;
		}

		Vehicle vehicle = GetOff();
		Debug.Log("Animal: " + name + " gets off " + vehicle.name + " at " + land);
		vehicle.Hide();
		pathPlanner.ResetAt(cell);
		state = State.Walking;
		if (land == cell)
		{
			ChooseNextTarget();
		}
		else
		{
			pathPlanner.SetNextTarget(land);
			animator.Play(GameAnimalAnimator.AnimationType.Walk);
		}
	}

	bool CanLandOn(MapCell cell)
	{
		return cell.trafficType != MapCell.TrafficType.Boat && cell.occupants.Count == 0 && pathPlanner.IsOpen(cell);
	}

	void OnRideDissappear()
	{
		GetOff();
		Hide();
	}

	void OnDestroy()
	{
		allAnimals.Remove(this);
	}
}
