using UnityEngine;

/// <summary>
/// Plays the animal's clips on its Animation: one clip per animation type, named as the type.
/// </summary>
public class GameAnimalAnimator : MonoBehaviour
{
	/// <summary>
	/// Serialized on attach points, boats and ride-on vehicles, so new types go at the end.
	/// Animation events name them, in any case.
	/// </summary>
	public enum AnimationType
	{
		Idle,
		Walk,
		IdleSit,
		Sit,
		Ride,
		Wave
	}

	public void Play(AnimationType type)
	{
		animation.CrossFade(type.ToString());
	}
}
