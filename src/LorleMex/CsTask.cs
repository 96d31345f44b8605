using System.Collections;

using UnityEngine;

namespace LorleMex
{
	/// <summary>
	/// A coroutine that plain classes can start: it runs on a hidden runner object that is kept
	/// across scene loads, so it goes on when the scene that started it is gone.
	/// </summary>
	public class CsTask
	{
		private IEnumerator routine;
		private bool isStopped = false;

		public CsTask(IEnumerator routine, bool autoPlay)
		{
			this.routine = routine;

			if (autoPlay)
			{
				CsTaskRunner.GetInstance().StartCoroutine(Run());
			}
		}

		/// <summary>
		/// The routine is not stepped again; a stopped task cannot be restarted.
		/// </summary>
		public void Stop()
		{
			isStopped = true;
		}

		private IEnumerator Run()
		{
			while (!isStopped && routine.MoveNext())
			{
				yield return routine.Current;
			}
		}
	}

	/// <summary>
	/// The hidden object the tasks run on, made on first use.
	/// </summary>
	public class CsTaskRunner : MonoBehaviour
	{
		private static CsTaskRunner instance;

		public static CsTaskRunner GetInstance()
		{
			if (instance == null)
			{
				GameObject runnerObject = new GameObject("CsTaskRunner");
				runnerObject.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(runnerObject);
				instance = runnerObject.AddComponent<CsTaskRunner>();
			}

			return instance;
		}
	}
}
