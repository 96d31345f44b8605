/*
 * Drives a crossing's barrier animation and blinking poles from the rail vehicles on the house's
 * current cell. Appearing caches that cell's vehicle list, sets the barrier fully open and closes
 * at once if a rail vehicle is already there. NotifyIncoming closes the barrier and sets
 * waitingForLeave; Update then polls the cached list every frame and opens once no rail vehicle
 * remains. Disappearing clears present and rewinds and stops the animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrainCrossingLogic : HouseLogic {
    [SerializeField] tk2dAnimatedSprite[] poles = null;
    bool present;
    Animation ownAnimation;
    bool waitingForLeave;
    bool open;
    List<Vehicle> vehicles;
    public override void Initialize( House house ) {
        base.Initialize( house );
        ownAnimation = this.animation;
        house.onAppear += OnAppear;
        house.onDissappear += OnDissappear;
    }
    public void NotifyIncoming() {
        // present keeps a crossing that has disappeared from closing, and waitingForLeave turns
        // repeated calls during one train's passage into no-ops.
        if( present && !waitingForLeave ) {
            Close();
            waitingForLeave = true;
        }
    }
    void PlayIfNotPlaying() {
        if( !this.ownAnimation.isPlaying ) {
            this.ownAnimation.Play();
        }
    }
    public bool IsOpen() {
        return open;
    }
    public void OnAppear( House.AppearanceEvent e ) {
        switch (e) {
        case House.AppearanceEvent.TransitionStart:
        case House.AppearanceEvent.Immediate:
            present = true;
            open = true;
            vehicles = GetHouse().GetCurrentCell().vehicles;
            AnimationHelper.SetToPercentage(ownAnimation, 1);
            CheckTrainPresent();
            break;
        }
    }
    void Update() {
        if (waitingForLeave) {
            bool foundsome = false;
            // A list with no rail vehicle, including an empty one, opens the barrier on the first
            // frame after it closed.
            for( int i = 0; i < vehicles.Count; i++ ) {
                if (vehicles[i].GetTrafficType() == MapCell.TrafficType.Rail) foundsome = true;
            }
            if ( !foundsome ) {
                waitingForLeave = false;
                Open();
            }
        }
    }
    void CheckTrainPresent() {
        // Each rail vehicle calls NotifyIncoming, but only the first one closes the barrier; the
        // rest hit the waitingForLeave guard.
        for( int i = 0; i < vehicles.Count; i++ ) {
            if (vehicles[i].GetTrafficType() == MapCell.TrafficType.Rail) {
                NotifyIncoming();
            }
        }
    }
    void Close() {
        // Closing resumes from the clip's current normalized time, so a barrier that is still
        // opening turns back from where it stands; Open passes 1 where this passes -1.
        float currentTime = ownAnimation[ownAnimation.clip.name].normalizedTime;
        if (open && currentTime == 0) {//HACK for when closing on the first update of a train
            currentTime = 1;
        }
        open = false;
        Debug.Log("TrainCrossing at " + CellName() + " closes");
        PlayIfNotPlaying();
        AnimationHelper.SetToPercentageAndPlay(ownAnimation, currentTime, -1);
        ToggleBlinking(true);
    }
    void Open() {
        PlayIfNotPlaying();
        open = true;
        Debug.Log("TrainCrossing at " + CellName() + " opens");
        AnimationHelper.SetPlaySpeed(ownAnimation, 1);
        ToggleBlinking(false);
    }

    void ToggleBlinking(bool on) {
        // Switching off stops each pole and puts it back on frame 0, so every pole rests on the
        // same image.
        foreach (var sprite in poles) {
            if (on) {
                sprite.Play();
            } else {
                sprite.Stop();
                sprite.SetFrame(0);
            }
        }
    }
    string CellName() {
        return GetCurrentCell().ToString();
    }

    public void OnDissappear( House.AppearanceEvent e ) {
        switch (e) {
        case House.AppearanceEvent.TransitionStart:
        case House.AppearanceEvent.Immediate:
            present = false;
            ownAnimation.Rewind();
            ownAnimation.Stop();
            break;
        }
    }
}
