/*
 * Sets the attached AudioSource to a random pitch between minPitch and maxPitch at Start; later
 * SetPitchRange calls roll a new pitch.
 */
using UnityEngine;

public class AudioRandomPitch : MonoBehaviour
{
	bool started;
	
	[SerializeField] float minPitch = .9f, maxPitch = 1.1f;
		
	/**
     * Unity Callbacks
     */
	
	void Awake()
	{
		
	}

	void Start()
	{
		started = true;
		SetPitchRange(minPitch, maxPitch);
	}
	
	/**
     * Public Functions
     */
	
	public void SetPitchRange(float min, float max)
	{
		// Calls made before Start are ignored.
		if (!started) {	return;	}
		
		float targetPitch = Random.Range(min, max);
		
		audio.pitch = targetPitch;
	}
}
