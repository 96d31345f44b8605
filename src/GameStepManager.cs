using UnityEngine;

/// <summary>
/// Runs the steps one after another. The step that becomes current is sent "PrepareStep", then
/// "StartStep"; StepComplete moves on to the next, and after the last onStepsCompleted is raised.
/// </summary>
public class GameStepManager : MonoBehaviour
{
	[SerializeField]
	private GameStepInfo[] steps;
	private int currentStep = -1;

	public event OnStepsCompleted onStepsCompleted;

	public void Initialize(int startStep)
	{
		currentStep = startStep;
		StartCurrentStep();
	}

	/// <summary>
	/// Ends the current step. Calls before Initialize or after the last step do nothing.
	/// </summary>
	public void StepComplete()
	{
		if (currentStep < 0 || currentStep >= steps.Length) return;

		currentStep++;
		if (currentStep < steps.Length)
		{
			StartCurrentStep();
		}
		else if (onStepsCompleted != null)
		{
			onStepsCompleted();
		}
	}

	private void StartCurrentStep()
	{
		steps[currentStep].SendMessage("PrepareStep", SendMessageOptions.DontRequireReceiver);
		steps[currentStep].SendMessage("StartStep", SendMessageOptions.DontRequireReceiver);
	}
}
