using System.Collections.Generic;
using UnityEngine;

namespace LorleMex
{
	/// <summary>
	/// Parental gate shown on top of the current scene: a sum that a small child cannot read, with
	/// one right answer among wrong ones, and a close button. Builds its own objects, seen by its
	/// own camera, and removes itself after one answer.
	/// </summary>
	public class CsParentsLockScreen : MonoBehaviour
	{
		public delegate void LockHandler(CsParentsLockScreen screen);

		/// <summary>
		/// Raised when a wrong answer is given or the gate is closed.
		/// </summary>
		public event LockHandler OnLocked;

		/// <summary>
		/// Raised when the right answer is given.
		/// </summary>
		public event LockHandler OnUnlocked;

		private const int Layer = 30;
		private const int AnswerCount = 4;
		// Far from the scenes' own cameras, so only the gate's camera sees the gate.
		private static readonly Vector3 Position = new Vector3(10000f, 10000f, 0f);

		private static CsParentsLockScreen current;

		private Camera lockCamera;
		private int rightAnswer;
		private bool answered;

		/// <summary>
		/// Shows the gate in the current scene; while one is showing, that one is returned.
		/// </summary>
		public static CsParentsLockScreen Show()
		{
			if (current == null)
			{
				GameObject go = new GameObject("CsParentsLockScreen");
				current = go.AddComponent<CsParentsLockScreen>();
			}
			return current;
		}

		public static bool IsShowing()
		{
			return current != null;
		}

		private void Awake()
		{
			transform.position = Position;
			gameObject.layer = Layer;

			GameObject cameraObject = CreateChild("Camera", new Vector3(0f, 0f, -10f));
			lockCamera = cameraObject.AddComponent<Camera>();
			lockCamera.orthographic = true;
			lockCamera.orthographicSize = 5f;
			lockCamera.depth = 100f;
			lockCamera.cullingMask = 1 << Layer;

			int a = Random.Range(3, 10);
			int b = Random.Range(3, 10);
			rightAnswer = a * b;
			CreateText("Question", new Vector3(0f, 2.5f, 0f), "Parents only: " + a + " x " + b + " = ?");

			List<int> answers = new List<int>();
			answers.Add(rightAnswer);
			int[] offsets = { a, -a, b, -b, 1, -1, 10, -10 };
			while (answers.Count < AnswerCount)
			{
				int wrong = rightAnswer + offsets[Random.Range(0, offsets.Length)];
				if (wrong > 0 && !answers.Contains(wrong)) answers.Add(wrong);
			}
			for (int i = 0; i < AnswerCount; i++)
			{
				int swap = Random.Range(i, AnswerCount);
				int answer = answers[swap];
				answers[swap] = answers[i];
				answers[i] = answer;
				GameObject box = CreateButton("Answer" + i, new Vector3(-4.5f + 3f * i, -1f, 0f), answer.ToString());
				box.GetComponent<CsUnityInputDetectorBehaviour>().OnTouchAndRelease += delegate { OnAnswer(answer); };
			}

			GameObject close = CreateButton("Close", new Vector3(5.5f, 4f, 0f), "X");
			close.GetComponent<CsUnityInputDetectorBehaviour>().OnTouchAndRelease += delegate { OnClose(); };
			gameObject.AddComponent<CsBackButtonListener>().OnBackButtonTouched += delegate { OnClose(); };

			CsTracking.LogEvent(CsTrackingEvents.LockShow.ToString());
		}

		private void Start()
		{
			// Taps reach only the gate while it shows.
			CsUnityInputDetectorBehaviour.AddExclusiveCamera(lockCamera);
		}

		private void OnDestroy()
		{
			if (current == this) current = null;
			CsUnityInputDetectorBehaviour.RemoveExclusiveCamera(lockCamera);
		}

		private GameObject CreateChild(string childName, Vector3 localPosition)
		{
			GameObject child = new GameObject(childName);
			child.layer = Layer;
			child.transform.parent = transform;
			child.transform.localPosition = localPosition;
			return child;
		}

		private GameObject CreateText(string childName, Vector3 localPosition, string text)
		{
			GameObject child = CreateChild(childName, localPosition);
			child.AddComponent<MeshRenderer>();
			child.AddComponent<TextMesh>().text = text;
			return child;
		}

		private GameObject CreateButton(string childName, Vector3 localPosition, string text)
		{
			GameObject child = CreateText(childName, localPosition, text);
			child.AddComponent<BoxCollider>().size = new Vector3(2.5f, 2f, 1f);
			child.AddComponent<CsUnityInputDetectorBehaviour>();
			return child;
		}

		private void OnAnswer(int answer)
		{
			if (answer == rightAnswer)
			{
				Finish(CsTrackingEvents.LockSuccess, OnUnlocked);
			}
			else
			{
				Finish(CsTrackingEvents.LockFail, OnLocked);
			}
		}

		private void OnClose()
		{
			Finish(CsTrackingEvents.LockCancel, OnLocked);
		}

		/// <summary>
		/// The gate is gone before the result is raised, so a handler may show a new one.
		/// </summary>
		private void Finish(CsTrackingEvents trackingEvent, LockHandler result)
		{
			if (answered) return;
			answered = true;
			CsTracking.LogEvent(trackingEvent.ToString());
			if (current == this) current = null;
			Destroy(gameObject);
			if (result != null)
			{
				result(this);
			}
		}
	}
}
