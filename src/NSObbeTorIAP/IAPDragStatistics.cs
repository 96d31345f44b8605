/*
 * Keeps a sliding window of drag velocities whose frame times add up to at most maxTime, and
 * averages them while leaving out outliers. GetResult first takes the plain mean, then averages
 * only the samples pointing within maxDeviationDeg of that mean.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NSObbeTorIAP {
	/// <summary>
	/// Keeps track of velocity of finger drags, and averages them to give a more stable velocity as result.
	/// </summary>
	public class IAPDragStatistics {		
		private List<Vector3> velocities;
		private List<float> times;
		private float maxTime;
		private float totalTime;
		public float maxDeviationDeg = 80f;

		public IAPDragStatistics(float _maxTime) {
			maxTime = _maxTime;
			velocities = new List<Vector3>();
			times = new List<float>();
			Reset();
		}

		public void Record(Vector3 velocity, float deltaTime) {
			velocities.Add(velocity);
			times.Add(deltaTime);
			totalTime += deltaTime;
			// The oldest samples are dropped until the window fits, so a single sample longer than
			// maxTime empties both lists.
			while (totalTime > maxTime) {
				velocities.RemoveAt(0);
				totalTime -= times[0];
				times.RemoveAt(0);
			}
		}

		public Vector3 GetResult() {
			Vector3 result = Vector3.zero;

			Vector3 mean = Vector3.zero;
			for (int i = 0; i < velocities.Count; i++) {
				mean += velocities[i];
			}
			if (velocities.Count > 0) {
				mean /= velocities.Count;
			}

			int counter = 0;
			for (int i = 0; i < velocities.Count; i++) {
				if (Vector3.Angle(mean, velocities[i]) < maxDeviationDeg) {
					result += velocities[i];
					counter++;
				}
			}

			// With no samples, or none within the angle, the result stays zero.
			if (counter > 0) {
				result /= counter;
			}

			return result;
		}

		public void Reset() {
			totalTime = 0;
			velocities.Clear();
			times.Clear();
		}
	}
}
