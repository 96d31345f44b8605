using System;
using System.Collections.Generic;
using System.Threading;

using UnityEngine;

namespace LorleMex
{
	/// <summary>
	/// Runs work on a worker thread and brings results back to the main thread, where they run in
	/// the next Update of a hidden runner object. The runner is made by the first RunAsync, which
	/// is always called on the main thread.
	/// </summary>
	public class CsThreadManager : MonoBehaviour
	{
		private static CsThreadManager instance;
		private static List<Action> mainThreadActions = new List<Action>();

		public static void RunAsync(Action action)
		{
			PrepareInstance();
			ThreadPool.QueueUserWorkItem(state => action());
		}

		/// <summary>
		/// Safe to call from any thread.
		/// </summary>
		public static void QueueOnMainThread(Action action)
		{
			lock (mainThreadActions)
			{
				mainThreadActions.Add(action);
			}
		}

		private static void PrepareInstance()
		{
			if (instance == null)
			{
				GameObject managerObject = new GameObject("CsThreadManager");
				managerObject.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(managerObject);
				instance = managerObject.AddComponent<CsThreadManager>();
			}
		}

		private void Update()
		{
			List<Action> actions;
			lock (mainThreadActions)
			{
				if (mainThreadActions.Count == 0) return;
				actions = new List<Action>(mainThreadActions);
				mainThreadActions.Clear();
			}

			foreach (Action action in actions)
			{
				action();
			}
		}
	}
}
