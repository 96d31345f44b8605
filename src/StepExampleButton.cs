/*
 * Touching this object looks up the scene's GameStepManager and calls StepComplete on it.
 */
using UnityEngine;

public class StepExampleButton : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
    GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouch;
  }

  void OnTouch(UnityInputDetectorTouch touch)
  {
    UnityObjectHelper.FindObjectByType<GameStepManager>().StepComplete();
  }
}
