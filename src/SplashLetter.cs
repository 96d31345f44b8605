/*
 * A splash-screen letter that hangs up or releases its ButtonWindForce. ReleaseDelayed hangs the
 * letter up at once and schedules Release through Invoke; Release hangs it up again and then lets
 * it go. The first letter to run Awake is kept in a static field.
 */
using UnityEngine;

public class SplashLetter : MonoBehaviour {

	private ButtonWindForce physics;

	private static SplashLetter mainInstance;

	private void Awake() {
		if(mainInstance == null) {
			mainInstance = this;
		}
	}

	private void Start() {

	}

	public void Hangup() {
		physics = GetComponent<ButtonWindForce>();
		physics.Hangup ();
	}

	public void ReleaseDelayed(float delay) {
		physics = GetComponent<ButtonWindForce>();
		physics.Hangup ();
		// Invoke finds Release by its name, so renaming that method stops the drop without any
		// compile error.
		Invoke("Release", delay);
	}

	private void Release() {
		ButtonWindForce physics = GetComponent<ButtonWindForce>();
		physics.Hangup ();
		physics.Release();
	}

	private void Update() {

	}
}
