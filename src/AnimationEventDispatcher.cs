/*
 * Passes each animation event reaching OnEvent to onAnimationEvent; events are dropped while no
 * handler is assigned.
 */
using System;
using UnityEngine;

public class AnimationEventDispatcher : MonoBehaviour {
    public Action<AnimationEvent> onAnimationEvent;

    private void OnEvent(AnimationEvent e) {
        if (this.onAnimationEvent != null) {
            this.onAnimationEvent(e);
        }
    }
}
