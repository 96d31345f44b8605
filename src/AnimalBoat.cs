/*
 * Pools animal boats: each boat joins a shared static list in Start, leaves it when it appears on
 * the map, and rejoins when hidden. TryClaim picks a random pooled boat without removing it, so
 * the boat stays claimable until AppearAt takes it out. A static handler on the map's building-set
 * event forwards each building change to the boats standing on that cell. When the game finishes
 * quitting, the handler is detached and the pool is dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimalBoat : Vehicle {

	/// <summary>
	/// Shared pool; the first boat's Start creates it and subscribes the static building handler
	/// once per game.
	/// </summary>
	private static List<AnimalBoat> available = null;
	private Transform ownTransform;
	
	[SerializeField] private Transform attachPoint;
	[SerializeField] private GameAnimalAnimator.AnimationType animalAnimationType;
	[SerializeField] private Animation boatAnimation;

	private static List<Vehicle> vehicles;
	private static Vehicle vehicle;

	protected override void Awake () {
		base.Awake ();

		ownTransform = transform;
	}

	public GameAnimalAnimator.AnimationType GetAnimalAnimationType() {
		return animalAnimationType;
	}

	protected override void Start () {
		base.Start ();

		if(available == null) {
			available = new List<AnimalBoat>();

			MapData.GetInstance().onBuildingSet += OnBuildingSet;
			CityBuilderGame.GetInstance().onGameQuit += OnGameQuit;
		}

		available.Add (this);
	}
	
	public static bool IsAvailable () {
		return available.Count > 0;
	}

	/// <summary>
	/// Returns null when no boat is pooled; the chosen boat is not removed here.
	/// </summary>
	public static AnimalBoat TryClaim() {
		if(IsAvailable()) {

			int idx = Mathf2.BetterRandomInt(0, available.Count-1);

			return available[idx];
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
			// Only boats still on the changed cell are notified.
			if(vehicle is AnimalBoat && cell.vehicles.Contains(vehicle)) {
				vehicle.NotifyBuildingChanged(cell);
			}
		}
	}
	
	public override void AppearAt (MapCell cell) {
		base.AppearAt (cell);
	}

	public override void AppearAt (MapCell cell, MapCell overrideTarget) {
		available.Remove(this);
		base.AppearAt (cell, overrideTarget);
		// Play followed by Rewind starts the boat animation from its first frame on each
		// appearance.
		boatAnimation.Play();
		boatAnimation.Rewind ();
	}

	public Transform GetAttachPoint() {
		return attachPoint;
	}

	public override void Hide () {
		base.Hide ();
		available.Remove(this);

		// Remove then Add keeps a hidden boat listed exactly once.
		available.Add (this);

		boatAnimation.Stop();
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
		// After QuitComplete the pool is null, so boats destroyed later skip the removal instead
		// of failing.
		if(available != null)
			available.Remove(this);
	}
}
