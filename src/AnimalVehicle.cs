/*
 * Pools animal vehicles that may only be sent out while their required building type exists
 * somewhere on the map. Each vehicle joins a shared static list in Start and rejoins it when
 * hidden. It leaves the list through its own onAppear subscription, not through TryClaim. A static
 * handler on the map's building-set event forwards building changes to the animal vehicles on the
 * changed cell. Completing a game quit detaches that handler and drops the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimalVehicle : Vehicle {

	private static List<AnimalVehicle> available = null;
	private Transform ownTransform;
	
	[SerializeField] private Transform attachPoint;
	[SerializeField] private GameAnimalAnimator.AnimationType animalAnimationType;
	[SerializeField] private BuildingType requiredBuildingType;

	private static List<Vehicle> vehicles;
	private static Vehicle vehicle;
	
	protected override void Awake () {
		base.Awake ();

		ownTransform = transform;
	}

	public GameAnimalAnimator.AnimationType GetAnimalAnimationType() {
		return animalAnimationType;
	}

	public BuildingType GetRequiredBuilding() {
		return requiredBuildingType;
	}

	protected override void Start () {
		base.Start ();

		if(available == null) {
			available = new List<AnimalVehicle>();

			MapData.GetInstance().onBuildingSet += OnBuildingSet;
			CityBuilderGame.GetInstance().onGameQuit += OnGameQuit;
		}

		// Each instance subscribes, so any vehicle that appears removes itself from the pool.
		onAppear += OnVehicleAppear;

		available.Add (this);
	}

	private void OnVehicleAppear() {
		available.Remove (this);
	}
	
	public static bool IsAvailable () {
		// Returns true as soon as one pooled vehicle's required building has a count above zero;
		// an empty pool gives false.
		foreach(AnimalVehicle vehicle in available) {
			if(MapData.GetInstance().GetAmountOfBuildingType(vehicle.GetRequiredBuilding()) > 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Draws random candidates from a copy and drops each one that fails. For example, with three
	/// pooled vehicles of which only one has its building on the map, at most three checks run
	/// before that one is returned. It returns null if none qualify. The original pool is left
	/// unchanged.
	/// </summary>
	public static AnimalVehicle TryClaim() {
		List<AnimalVehicle> availableClone = new List<AnimalVehicle> (available);

		while(availableClone.Count > 0) {

			int idx = Mathf2.BetterRandomInt(0, availableClone.Count-1);

			AnimalVehicle currentTest = availableClone[idx];
			availableClone.RemoveAt(idx);

			if(MapData.GetInstance().GetAmountOfBuildingType(currentTest.GetRequiredBuilding()) > 0) {
				return currentTest;
			}
		}

		return null;
	}

	public static void OnBuildingSet(MapCell cell, BuildingType prevBuilding) {
		NotifyOnCell (cell);
	}

	private static void NotifyOnCell(MapCell cell) {
		if(cell == null)
			return;
		
		// A copy: a notified vehicle that hides leaves the cell's list.
		vehicles = new List<Vehicle>(cell.vehicles);
		for(int i = 0; i < vehicles.Count; ++i) {
			vehicle = vehicles[i];
			// Only animal vehicles still on the changed cell are notified.
			if(vehicle is AnimalVehicle && cell.vehicles.Contains(vehicle)) {
				vehicle.NotifyBuildingChanged(cell);
			}
		}
	}

	public Transform GetAttachPoint() {
		return attachPoint;
	}

	public override void Hide () {
		base.Hide ();
		available.Remove(this);

		available.Add (this);
	}

	private void OnGameQuit(CityBuilderGame.QuitState state) {
		if(state == CityBuilderGame.QuitState.QuitComplete) {
			MapData.GetInstance().onBuildingSet -= OnBuildingSet;
			// The next game's first Start subscribes again.
			available = null;
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		// After QuitComplete the pool is null, so later destruction skips the removal.
		if(available != null)
			available.Remove(this);
	}
}
