using UnityEngine;

public class StepExampleStep : MonoBehaviour
{
  void PrepareStep()
  {
    // Called by name via messaging, so the method names must stay as they are.
    Debug.Log("prepare step " + GetComponent<GameStepInfo>().id);
  }

  void StartStep()
  {
    Debug.Log("start step " + GetComponent<GameStepInfo>().id);
  }

  // Update is called once per frame
  void Update()
  {
  }
}
