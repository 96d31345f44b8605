using UnityEngine;


/// <summary>
/// Place to put a resume game - loading screen
/// 
/// Control what happens where and when
/// </summary>
public class SavegameScreenTransition : MonoBehaviour {

    /// <summary>
    /// Both Unity callbacks are empty, so this component has no effect at runtime.
    /// </summary>
    void Start () {
    }
	
	void Update () {
    }
}
