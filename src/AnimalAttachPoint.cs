/*
 * Marks a seat for an animal in a house, holding the seat's Animation and the animal placed there.
 */
using UnityEngine;

public class AnimalAttachPoint : MonoBehaviour {

	private Transform ownTransform;
	
	public Animation animation;
	public GameAnimalAnimator.AnimationType animalAnimation;
	[HideInInspector]
	public GameAnimal animal;


	void Awake()
	{
		ownTransform = transform;
	}
	
	void Start() 
	{
	
	}
	
	void Update() 
	{
	
	}
	
	
	/// <summary>
	/// Called by animation events: parses the event's string case-insensitively into an animation
	/// type, throwing if no member matches.
	/// </summary>
	void PlayAnimalAnimation(AnimationEvent e)
	{
		GameAnimalAnimator.AnimationType animationType = (GameAnimalAnimator.AnimationType) System.Enum.Parse(typeof(GameAnimalAnimator.AnimationType), e.stringParameter, true);
		animal.GetAnimator().Play(animationType);
	}
	
	void OnDrawGizmos()
	{
		Gizmos.matrix = this.transform.localToWorldMatrix;
		
		// The outline spheres show only while editing; the facing line always shows.
		if (!Application.isPlaying)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(new Vector3(0f, 0.1175f, 0f), 0.1175f);
			Gizmos.DrawSphere(new Vector3(0f, 0.3525f, 0f), 0.1175f);
		}
		Gizmos.color = Color.white;
		Gizmos.DrawLine(new Vector3(0f, 0.1175f, 0f), new Vector3(0f, 0.1175f, 0.15f));
	}
	
	
	public Transform GetTransform()
	{
		return ownTransform;
	}
}
