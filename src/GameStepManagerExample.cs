using UnityEngine;

public class GameStepManagerExample : MonoBehaviour
{
  // Use this for initialization
  void Start()
  {
    // Starts the step sequence at step zero; needs a GameStepManager on the same object.
    GetComponent<GameStepManager>().Initialize(0);
  }

  // Update is called once per frame
  void Update()
  {
  }
}
