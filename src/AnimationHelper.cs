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
	/// Sets the playback speed of the default clip; 0 holds it at its current pose.
	/// </summary>
	public static void SetPlaySpeed(Animation animation, float speed)
	{
		animation[animation.clip.name].speed = speed;
	}
}
