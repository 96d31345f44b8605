/*
 * Seats animals attached to a station and summons a Train for them. Attaching schedules CallBus 2
 * to 5 seconds later unless a train is present or a call is already pending. With no train
 * available, CallBusAgain tries once more after another 2 to 5 seconds and otherwise detaches the
 * animals. The Train reports back through NotifyArrived and NotifyLeave, and disappearing cancels
 * every pending call, forgets the train and raises onDissappear.
 */
using UnityEngine;

public class TrainStationLogic : HouseLogic {
    bool present;
    Train presentTrain;

    public event System.Action onDissappear;

    public override void Initialize( House house ) {
        base.Initialize( house );
        house.onDissappear += OnDissappear;
    }

    public override void AttachAnimal( InHouseAnimalBehaviour animal ) {
        base.AttachAnimal( animal );
        animal.GetAnimal().GetAnimator().Play( GameAnimalAnimator.AnimationType.IdleSit );
        if (this.presentTrain == null &&
            !IsInvoking("CallBus") && !IsInvoking("CallBusAgain")
            ) {
            Invoke( "CallBus" , Random.Range( 2f , 5f ) );
        }
    }

    void CallBus() {
        Train train = Train.GetAvailable();
        if (train != null) {
            if (!train.AppearAt( this )) {
                DetachAllAnimals( false );
            }
        } else {
            this.Invoke("CallBusAgain" , Random.Range( 2f , 5f ));
        }
    }

    void CallBusAgain() {
        Train train = Train.GetAvailable();
        if (train != null) {
            if (!train.AppearAt( this )) {
                DetachAllAnimals( false );
            }
        } else {
            DetachAllAnimals( false );
        }
    }

    public void NotifyArrived( Train train ) {
        presentTrain = train;
    }

    public void NotifyLeave() {
        DetachAllAnimals( true );
        presentTrain = null;
    }

    public void OnDissappear( House.AppearanceEvent e ) {
        switch (e) {
        case House.AppearanceEvent.TransitionStart:
        case House.AppearanceEvent.Immediate:
            present = false;
            CancelInvoke();
            presentTrain = null;
            if (onDissappear != null) onDissappear();
            break;
        }
    }
}
