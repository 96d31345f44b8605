/*
 * Abstract component a vehicle initializes with itself, then resumes or suspends, each tied to one
 * vehicle state type.
 */
using UnityEngine;

public abstract class AVehicleBehaviour : MonoBehaviour {

	public abstract void Initialize (Vehicle _vehicle);
	
	public abstract void Resume ();
	
	public abstract void Suspend ();

	public abstract Vehicle.State GetStateType ();
}
