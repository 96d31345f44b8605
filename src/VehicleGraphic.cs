/*
 * Keeps a visual object following a Vehicle. The object detaches from its parent in Awake, and
 * Vehicle calls UpdateNow after moves. UpdateNow copies the vehicle's position and heading, lowers
 * the object along the vehicle's up by the tunnel height, and scales it by the depth fraction from
 * VehicleTunnelBridgeHelper. The onAppear event snaps it to the vehicle, and the steer events
 * record whether a 180 turn is under way.
 */
using UnityEngine;

public class VehicleGraphic : MonoBehaviour
{
    [SerializeField]
    private Vehicle vehicle;
    private Transform ownTransform;
    private Vector3 lastPosition;

    public float yChangeSpeed = 0.1f;
    private bool in180Turn;
    private bool inTunnel;

    void Awake()
    {
        ownTransform = transform;
        lastPosition = ownTransform.position;
        // Detaching lets the graphic move in world space apart from the hierarchy it was placed
        // in.
        ownTransform.parent = null;
    }

    void Start()
    {
        vehicle.onAppear += OnAppear;
        vehicle.onSteerStart += OnSteerStart;
        vehicle.onSteerEnd += OnSteerEnd;
    }

    void OnSteerStart(bool is180)
    {
        in180Turn = is180;
    }

    void OnSteerEnd()
    {
        in180Turn = false;
    }

    void OnAppear()
    {
        in180Turn = false;
        ImmediateAlign();
    }

    void ImmediateAlign()
    {
		Transform vehicleTransform = vehicle.GetTransform();

        DebugHelper.DrawVector(vehicleTransform.position, vehicleTransform.forward, 10, Color.magenta, 10);

		ownTransform.position = vehicleTransform.position;
		ownTransform.rotation = vehicleTransform.rotation;
        lastPosition = ownTransform.position;
    }

    public void UpdateNow()
    {
		Transform vehicleTransform = vehicle.GetTransform();

		ownTransform.position = vehicleTransform.position;
		ownTransform.LookAt(ownTransform.position + vehicleTransform.forward, vehicleTransform.up);

        MapCell cell = vehicle.GetCurrentCell();
        // With no current cell, the graphic copies the vehicle's rotation exactly and skips the
        // tunnel offset.
        if (cell == null)
        {
            ImmediateAlign();
            return;
        }

        float percentage = 0;
        float tunnelBridgeHeight = VehicleTunnelBridgeHelper.GetHeight(cell, vehicleTransform.position, out percentage);
        ownTransform.position += vehicleTransform.up * tunnelBridgeHeight;
        // Logs only when the graphic switches between above and below ground, not on every tick.
        if (inTunnel != percentage > 0)
        {
            inTunnel = percentage > 0;
            Debug.Log("VehicleGraphic: " + vehicle.name + (inTunnel ? " dips into the tunnel at " : " comes up at ") + cell);
        }
        float scale = HeightPercentageToScale(percentage);
        ownTransform.localScale = new Vector3(scale, scale, scale);
    }

    public Transform GetTransform()
    {
        return ownTransform;
    }

    /// <summary>
    /// Piecewise linear and continuous at 0.25. Example: 0.125 gives 1.0 + 0.5 × (0.1 − 1.0) =
    /// 0.55, and 0.625 gives 0.1 + 0.5 × 0.4 = 0.3.
    /// </summary>
    public static float HeightPercentageToScale(float percentage)
    {
        // 0 - 0.25 goes from 1.0 to 0.1
        // 0.25 - 1.0 goes from 0.1 to 0.5
        percentage = Mathf.Clamp(percentage, 0.0f, 1.0f);
        float fromScale, toScale;
        if (percentage < 0.25f)
        {
            percentage /= 0.25f;
            toScale = 0.1f;
            fromScale = 1.0f;
        }
        else
        {
            percentage = (percentage - 0.25f) / 0.75f;
            toScale = 0.5f;
            fromScale = 0.1f;
        }

        return fromScale + percentage * (toScale - fromScale);
    }
}
