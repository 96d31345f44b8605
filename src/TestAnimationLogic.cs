/*
 * Logs the string parameter of each animation event routed to TestEvent.
 */
using UnityEngine;

public class TestAnimationLogic : HouseLogic {
    private void TestEvent(AnimationEvent e) {
        Debug.Log("Received event " + e.stringParameter);
    }
}
