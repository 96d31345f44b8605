/*
 * Makes a carriage trail a lead vehicle's hook point. Start unparents it so it moves in world
 * space. Each Update places it behind the hook, in the hook's horizontal plane, at the hook
 * distance scaled to the lead graphic, facing away from the hook. It is parked far above the map
 * while hidden. On a 180° steer, the carriage and the lead graphic swap poses, so the train
 * reverses without turning round.
 */
using UnityEngine;

public class TrainCarriage : MonoBehaviour
{
    // The lead car in this chain of carriages.
    [SerializeField]
    private Vehicle vehicle;

    // The point where the carriage's can hook up to.
    [SerializeField]
    private Transform carriageHook;

    private bool present;

    private Transform ownTransform;

    private float distanceToHook;

    private bool reappearAfterSteer;

    [SerializeField]
    private Transform repositionRef;

    private void Awake()
    {
        ownTransform = transform;

        // Measured once from the prefab layout in Awake and later scaled in Update.
        distanceToHook = Vector3.Distance(ownTransform.position, carriageHook.position);
    }


    private void Start()
    {
        vehicle.onAppear += OnAppear;
        vehicle.onDissappear += OnDissappear;

        vehicle.onSteerStart += onSteerStart;
        vehicle.onSteerEnd += onSteerEnd;

        // Detaching lets Update place the carriage freely instead of moving with its parent.
        ownTransform.parent = null;
    }

    public void OnAppear()
    {
        present = true;

        Transform leadingVehicleTransform = vehicle.GetTransform();

        // The carriage faces away from the lead vehicle, matching the away-from-hook facing that
        // Update sets.
        ownTransform.forward = -leadingVehicleTransform.forward;
        ownTransform.position = carriageHook.position - leadingVehicleTransform.forward * distanceToHook;
    }


    public void OnDissappear()
    {
        present = false;
        // Moved far above the map, out of view, while hidden.
        ownTransform.position = new Vector3(0, 10000, 0);
    }


    private void onSteerStart(bool is180) {

        if (is180)
        {
            // The lead graphic's pose is saved, the vehicle is moved to the carriage's pose, and
            // the carriage takes the saved pose. Update is then run at once so the carriage snaps
            // behind the hook in the same frame.
            Vector3 pos = vehicle.GetGraphic().GetTransform().position;

            Quaternion rot = vehicle.GetGraphic().GetTransform().rotation;

            Vector3 scale = vehicle.GetGraphic().GetTransform().localScale;
           
            
            
            
            vehicle.RepositionAndDriveToTarget(ownTransform.position, ownTransform.rotation, vehicle.GetTargetCell());



            vehicle.GetGraphic().GetTransform().localScale = ownTransform.localScale;
            vehicle.GetGraphic().GetTransform().position = ownTransform.position;
            vehicle.GetGraphic().GetTransform().rotation = ownTransform.rotation;

            ownTransform.position = pos;
            ownTransform.rotation = rot;
            ownTransform.localScale = scale;

            Update();
        }

    }

    private void onSteerEnd() {

    }


    private void Update(){
        if (!present)
        {
            return;
        
        }

        if (reappearAfterSteer) {
            return;
        }
    

        Vector3 local = carriageHook.position - ownTransform.position;
        // Drops the offset's component along the hook's local up, keeping only its horizontal
        // part.
        local = carriageHook.InverseTransformDirection(local);
        local.y = 0;
        local = carriageHook.TransformDirection(local);
        
        Vector3 dir = -local;


        ownTransform.localScale = vehicle.GetGraphic().GetTransform().localScale;

        // The scale is copied from the lead graphic first. For example, scale 0.5 and a hook
        // distance of 4 give 2.
        float dist = ownTransform.localScale.x * distanceToHook;

        // dist is passed as both bounds, so the carriage keeps a fixed gap from the hook.
        dir = Vector3Helper.ClampMagnitude(dir, dist, dist);

        Vector3 target = carriageHook.position + dir;

   


   


        
        ownTransform.position = target;

        ownTransform.LookAt(ownTransform.position + dir, vehicle.GetTransform().up);
    }
}
