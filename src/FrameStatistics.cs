using UnityEngine;

/// <summary>
/// Counts frames and logs the frame rate once every logInterval seconds of real time.
/// </summary>
public class FrameStatistics
{
	private float logInterval;
	private float intervalStart;
	private int frames;

	public FrameStatistics(float logInterval)
	{
		this.logInterval = logInterval;
		intervalStart = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Call once a frame.
	/// </summary>
	public void Update()
	{
		float elapsed = Time.realtimeSinceStartup - intervalStart;
		if (elapsed >= logInterval)
		{
			Debug.Log("Frame rate: " + (frames / elapsed).ToString("0.0") + " fps");
			frames = 0;
			intervalStart = Time.realtimeSinceStartup;
		}
		frames++;
	}
}
