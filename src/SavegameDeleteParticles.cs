/*
 * Plays a one-shot particle burst at a card's position, restarting it if an earlier burst is still
 * running.
 */
using UnityEngine;

public class SavegameDeleteParticles : MonoBehaviour {


	private void Start() {
		particleSystem.loop = false;
	}

	private void Update() {
		
	}

	public void ShowAt(SavegameCard card) {
		transform.position = card.transform.position;
		particleSystem.Stop ();
		particleSystem.Play ();
	}
}
