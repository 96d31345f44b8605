using UnityEngine;

/// <summary>
/// Single shared emitter; ShowAt moves it and emits one particle, so repeated puffs reuse the same
/// system.
/// </summary>
public class PoofAwayParticles : MonoBehaviour
{
	private static PoofAwayParticles instance;
	
	[SerializeField]
	private ParticleSystem particles;
	private Transform ownTransform;
		
	/// <summary>
	/// Gets the particle emitter.
	/// </summary>
	/// <returns>The particle emitter.</returns>
	public static PoofAwayParticles GetInstance()
	{
		return instance;
	}
		
	// Use this for initialization
	void Awake()
	{
		instance = this;
		ownTransform  = transform;
	}
	
	public void ShowAt(Vector3 position, Vector3 up)
	{
		ownTransform.position = position;
		ownTransform.up = up;
		particles.Emit(1);
	}
	
	void OnDestroy()
	{
		// Clears the static so GetInstance returns null after destruction.
		instance = null;
	}
}
