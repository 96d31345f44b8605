using UnityEngine;

public static class AnimationHelper
{
	/// <summary>
	/// Poses the default clip at a fraction of its length (0..1) without playing it.
	/// </summary>
	public static void SetToPercentage(Animation animation, float normalizedTime)
	{
		AnimationState state = animation[animation.clip.name];
		state.normalizedTime = normalizedTime;
		state.enabled = true;
		animation.Sample();
		state.enabled = false;
	}

	/// <summary>
	/// Sets the default clip's play speed: 0 holds it where it is, 1 plays it on, -1 backwards.
	/// </summary>
	public static void SetPlaySpeed(Animation animation, float speed)
	{
		animation[animation.clip.name].speed = speed;
	}

	/// <summary>
	/// Plays the default clip from a fraction of its length (0..1) at that speed.
	/// </summary>
	public static void SetToPercentageAndPlay(Animation animation, float normalizedTime, float speed)
	{
		AnimationState state = animation[animation.clip.name];
		state.normalizedTime = normalizedTime;
		state.speed = speed;
		animation.Play(animation.clip.name);
	}
}
