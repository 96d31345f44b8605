/*
 * Builds a FrameStatistics from logInterval at Start and updates it every frame.
 */
using UnityEngine;

public class FrameStatisticsLogger : MonoBehaviour
{
	public float logInterval = 3;
	float lastLogTime = 0;
	FrameStatistics frameStats;
	
	void Start()
	{
		frameStats = new FrameStatistics(logInterval);
	}
	
	void Update()
	{
		frameStats.Update();
	}
}
