/*
 * Keeps a static pool of idle airplanes that are parked far above the map. LandAt takes a plane
 * out of the pool, subscribes it to the airport's events and lets the airport animate the landing.
 * Takeoff asks the airport to animate leaving. When the airport reports the plane left, or the
 * airport itself disappears, Hide unsubscribes, releases the airport, pools the plane again and
 * parks it. Start creates the pool, so it must run before TryClaim is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class Airplane : MonoBehaviour {
	private enum State {
		None,
		Landing,
		IdleAtAirport,
		TakingOff
	}
	private State state;

	private static List<Airplane> available = null;

	private AirportLogic airport;
	private Transform ownTransform;
	
	void Awake() {
		ownTransform = transform;
	}

	void Start () {
		if(available == null) {
			available = new List<Airplane>();
		}

		Hide();
	}

	/// <summary>
	/// Returns null on an empty pool; otherwise it removes a random plane so the same plane cannot
	/// be claimed twice.
	/// </summary>
	public static Airplane TryClaim() {
		if(available.Count == 0)
			return null;

		int idx = Mathf2.BetterRandomInt(0, available.Count-1);

		Airplane claimed = available[idx];
		available.RemoveAt(idx);
		return claimed;
	}

	public void LandAt(AirportLogic _airport) {
		// A plane that came from TryClaim is already out of the pool, so this Remove does nothing
		// in that case.
		available.Remove(this);

		airport = _airport;
		airport.onDissappear += onAirportDissappear;
		airport.onPlaneLanded += OnLanded;
		airport.onPlaneLeft += OnTakenOff;

		state = State.Landing;
		MapCell cell = airport.GetCurrentCell();
		Debug.Log("Airplane: " + name + " lands at the airport at " + cell);

		airport.AttachAndAnimateLanding(this);
	}

	void OnLanded() {
		airport.onPlaneLanded -= OnLanded;
		Debug.Log("Airplane: " + name + " has landed");
	}

	void OnTakenOff (Airplane plane) {
		airport.onPlaneLeft -= OnTakenOff;
		Debug.Log("Airplane: " + name + " has taken off");
		Hide ();
	}

	public void AttachToParent(Transform parent) {
		ownTransform.parent = parent;
		ownTransform.localPosition = Vector3.zero;
		ownTransform.localRotation = Quaternion.identity;
	}

	public void Takeoff() {
		if(airport == null) {
			Debug.LogError("Airplane.Takeoff(): Not at an airport!");
			return;
		}

		Debug.Log("Airplane: " + name + " takes off");
		airport.AnimateTakeoff ();
	}
	
	// Update is called once per frame
	void Update () {
	}

	void onAirportDissappear() {
		Hide ();
	}

	void Hide() {
		if(airport != null) {
			airport.onDissappear -= onAirportDissappear;
			airport.onPlaneLanded -= OnLanded;
			airport.onPlaneLeft -= OnTakenOff;
			airport.Release();
		}

		// Remove then Add keeps the plane listed exactly once, even if it was already pooled.
		available.Remove(this);
		available.Add (this);

		ownTransform.parent = null;
		ownTransform.position = new Vector3(0, 10000, 0);
	}

	void OnDestroy() {
		available.Remove(this);
	}
}
