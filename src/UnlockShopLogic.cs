/*
 * Runs a shop house that shows one random animal and plays a door animation carrying an optional
 * vehicle graphic. When the appear transition ends, a random animal appears at once, and
 * firstAttach sends that attachment to the base behaviour. Each later attachment is hidden at zero
 * scale and let out after 3 seconds. StartAnimating puts a fresh vehicle graphic on the door and
 * schedules AnimationEnd to remove it and detach the animals.
 */
using UnityEngine;

public class UnlockShopLogic : HouseLogic {
    [SerializeField] GameObject vehicleGraphic = null;
    [SerializeField] [HideInInspector] Vector3 vehicleGraphicLocalPosition ;
    [SerializeField] [HideInInspector] Quaternion vehicleGraphicLocalRotation;
    [SerializeField] [HideInInspector] GameObject vehicleGraphicPrefab;

    House house;
    GameObject tempGraphic;
    InHouseAnimalBehaviour animal;
    bool firstAttach;

    public override void Initialize( House _house ) {
        base.Initialize( _house );
        house = _house;
        house.onAppear += OnAppear;
        house.onDissappear += OnDisappear;
    }

    void OnAppear( House.AppearanceEvent e ) {
        switch (e ) {
        case House.AppearanceEvent.TransitionEnd:
            //display an animal at the shop
            var animals = GameAnimal.GetAllAnimals();
            int rndIndex = Mathf2.BetterRandomInt( 0 , animals.Count - 1 );
            // This local is a GameAnimal, separate from the animal field, which holds the
            // behaviour waiting to be released.
            var animal = animals[rndIndex];
            firstAttach = true;
            animal.ImmediateAppearAtBuilding( house );
            break;
        }
    }

    void OnDisappear( House.AppearanceEvent e ) {
        switch (e ) {
        case House.AppearanceEvent.TransitionStart:
        case House.AppearanceEvent.Immediate:
            // Pending ReleaseAnimal and AnimationEnd calls are cancelled first so neither runs
            // later; the waiting animal is still released directly, with its scale restored.
            CancelInvoke();
            RemoveGraphic();
            DetachAllAnimals( true );
            ReleaseAnimal();
            break;
        }
    }

    public override void AttachAnimal( InHouseAnimalBehaviour behaviour ) {
        if (firstAttach) {
            firstAttach = false;
            base.AttachAnimal( behaviour );
        } else {
            //animal stays in the shop area waiting until we animate; one still waiting is let out
            //first
            CancelInvoke( "ReleaseAnimal" );
            ReleaseAnimal();
            this.animal = behaviour;
            // Not passed to base.AttachAnimal; it stays hidden until ReleaseAnimal restores
            // normalScale and calls ExitBuilding(false).
            behaviour.GetAnimal().GetTransform().localScale = Vector3.zero;
            Invoke( "ReleaseAnimal" , 3 );
        }
    }

    void ReleaseAnimal() {
        if (animal != null) {
            animal.GetAnimal().GetTransform().localScale = Vector3.one * animal.GetAnimal().normalScale;
            animal.ExitBuilding( false );
            animal = null;
        }
    }

    protected override void StartAnimating( AnimalAttachPoint point , WrapMode wrapMode ) {
        point.animation.Rewind();
        // The wrapMode argument is ignored: ClampForever holds the door on its last frame, and the
        // rewind above starts it from the beginning each time.
        base.StartAnimating( point , WrapMode.ClampForever );
        //add graphics to the sliding door
        if (vehicleGraphicPrefab != null) {
            tempGraphic = Instantiate( vehicleGraphicPrefab ) as GameObject;
            tempGraphic.transform.parent = point.GetTransform();
            tempGraphic.transform.localPosition = vehicleGraphicLocalPosition;
            tempGraphic.transform.localRotation = vehicleGraphicLocalRotation;
        }
        // AnimationEnd runs one clip length later, removing the graphic and detaching the animals
        // once the door has finished.
        Invoke( "AnimationEnd" , point.animation.clip.length );
    }

    void AnimationEnd() {
        RemoveGraphic();
        DetachAllAnimals( true );
    }

    void RemoveGraphic() {
        if (tempGraphic != null) {
            GameObject.Destroy( tempGraphic );
            tempGraphic = null;
        }
    }

    public override void PrepareAsPrefab() {
        base.PrepareAsPrefab();
        CityBuilderGame.GetInstance().onGameQuit += OnGameQuit;
        if (vehicleGraphic != null) {
            // The unparented object itself becomes the template for Instantiate, and nulling the
            // field makes a second call skip this block.
            vehicleGraphicPrefab = vehicleGraphic;
            vehicleGraphicLocalPosition = vehicleGraphic.transform.localPosition;
            vehicleGraphicLocalRotation = vehicleGraphic.transform.localRotation;
            vehicleGraphic.transform.parent = null;
            vehicleGraphic = null;
        }
    }

    void OnGameQuit( CityBuilderGame.QuitState state ) {
        if (state == CityBuilderGame.QuitState.QuitComplete) {
            CityBuilderGame.GetInstance().onGameQuit -= OnGameQuit;
        }
    }
}
