/*
 * Moves one vehicle across the map cell by cell, ticked by the MapView update event rather than by
 * Unity's Update. A VehiclePathPlanner holds the current and target cells. DrivingUpdate first
 * carries the vehicle to the edge shared with the target cell, then toward the cell centre. At the
 * centre, StartTurning parents the vehicle to a separate pivot object, and TurningUpdate rotates
 * that pivot until the heading matches the next cell, after which driving resumes. AppearAt and
 * Hide put the vehicle on and off the map and keep a static per-traffic-type list of present
 * vehicles, while Stop and Resume freeze and restore the state machine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Vehicle : MonoBehaviour
{
    // Used by controller
    public event Action onAppear;
    public event Action onDissappear;
    public event Action onStop;
    public event Action onResume;
    /// <summary>
    /// The argument is true when StartTurning judged the turn a 180, meaning more than 140 degrees
    /// between the current and target heading.
    /// </summary>
    public event Action<bool> onSteerStart;
    public event Action onSteerEnd;
    public event Action<MapCell> onArrivedAtCell;
    public event Action onArrivedAtEdge;

    // Internal logic
    public enum State
    {
        None, // Off map
        DrivingToEdge, // Going to the edge of the cell
        DrivingToTarget, // Going to the target halfway point of the current cell
        Turning, // Turning between roads
        Stopped, // Not moving
    }

    /// <summary>
    /// Only DrivingToEdge, DrivingToTarget and Turning advance in OnMapViewUpdate; None and Stopped
    /// leave the vehicle still.
    /// </summary>
    private State state = State.None;

    private Transform ownTransform;
    public float speed = 0.7f;
    public float YOrientationChangeSpeed = 3.0f;

    [SerializeField]
    private MapCell.TrafficType trafficType;
    public MapCell.TrafficType GetTrafficType() { return trafficType; }

    private VehiclePathPlanner pathPlanner;

    // For turning
    [SerializeField]
    private Transform leftTurnPivot;
    [SerializeField]
    private Transform rightTurnPivot;

    [SerializeField]
    private Transform rightTurnArrivalPoint;
    [SerializeField]
    private Transform leftTurnArrivalPoint;
    [SerializeField]
    private Transform edgeArrivalPoint;

    /// <summary>
    /// Child marker measured against the cell centre while DrivingToTarget; DetermineArrivalPoint
    /// sets it to the left or right turn marker, and StartTurning uses it to pick the matching
    /// pivot.
    /// </summary>
    private Transform arrivalPoint;

    /// <summary>
    /// Standalone object made in Awake; during a turn the vehicle is its child, so rotating it
    /// swings the vehicle around the pivot position.
    /// </summary>
    Transform rotatingPivot;
    /// <summary>
    /// Angular speed from Start that keeps the vehicle's speed along the turn circle equal to
    /// speed.
    /// </summary>
    float horizontalRotSpeed;

    Vector3 localCellCenter;
    /// <summary>
    /// Cell the vehicle came from, compared with the current and target cells to tell right turns
    /// from the rest.
    /// </summary>
    MapCell lastCell;
    int gridWidth;

    /// <summary>
    /// State that Resume restores.
    /// </summary>
    private State stateBeforeStop;

    // For 180 debugging
    public bool rotateAroundCenterOn180;
    public bool spawnUsingCenter;

    [SerializeField]
    private VehicleGraphic graphic;
    public VehicleGraphic GetGraphic() { return graphic; }

    private bool isPresent;
    public bool IsPresent() { return isPresent; }

    /// <summary>
    /// Shared by all vehicles and created by the first Awake; AppearAt adds a vehicle under its
    /// traffic type, and Hide and OnDestroy remove it.
    /// </summary>
    private static Dictionary<MapCell.TrafficType, List<Vehicle>> presentList;

    public bool selectForDebug;

    /// <summary>
    /// World-space heading the current turn rotates toward, set by StartTurning.
    /// </summary>
    Vector3 targetForward;
    bool had180;

    MapCell currentCell;
    MapCell targetCell;

    Vector3 local;

    protected virtual void Awake()
    {
        if (presentList == null)
        {
            presentList = new Dictionary<MapCell.TrafficType, List<Vehicle>>();
        }

        ownTransform = transform;
        // The planner gets the serialized traffic type as it is at Awake.
        pathPlanner = new VehiclePathPlanner(ownTransform, this, trafficType);

        // Cell-local coordinates run 0 to 1 on x and z, so this is the cell centre used as the
        // DrivingToTarget waypoint.
        localCellCenter = new Vector3(0.5f, 0, 0.5f);

        // Not parented to the vehicle, so OnDestroy destroys it explicitly.
        rotatingPivot = new GameObject("_vehicle_rotatingpivot").transform;
    }

    protected virtual void Start()
    {
        // This subscription makes the map view's update the vehicle's only tick; OnDestroy removes
        // it.
        MapView.GetInstance().onUpdate += OnMapViewUpdate;

        float turnCircumference = 2 * Mathf.PI * Mathf.Abs(leftTurnPivot.localPosition.x);

        // A full circle of 2π divided by the lap time. Example: pivot x -0.25 and speed 0.7 give a
        // circumference of about 1.571, a lap of about 2.244, and a speed of about 2.8, which
        // equals speed over radius.
        horizontalRotSpeed = 2 * Mathf.PI / (turnCircumference / speed);

        gridWidth = MapData.GetInstance().GetWidth();
    }

    // Accessors for others
    
    public MapCell GetTargetCell() { return pathPlanner.GetTargetCell(); }
    public MapCell GetCurrentCell() { return pathPlanner.GetCurrentCell(); }
    public Transform GetTransform() { return ownTransform; }

    /// <summary>
    /// The cell argument is not read; the vehicle hides whenever the planner reports that its last
    /// cell no longer connects to its target.
    /// </summary>
    public void NotifyBuildingChanged(MapCell cell)
    {
        if (!pathPlanner.CheckPathValid())
        {
            Hide();
        }
    }

    public virtual void AppearAt(MapCell cell)
    {
        AppearAt(cell, null);
    }

    public virtual void AppearAt(MapCell cell, MapCell immediateTarget)
    {
        // Appearing again while present first hides, which plays the particles and raises
        // onDissappear.
        if (isPresent)
        {
            Hide();
        }

        // Only a cell with traffic type None is refused; a vehicle that was present has already
        // been hidden above and stays off the map.
        if (cell.trafficType == MapCell.TrafficType.None)
        {
            Debug.LogError("MapCell " + cell.xIndex + "," + cell.yIndex + " cannot take " + trafficType + " vehicle! It can only take " + cell.trafficType);
            return;
        }

        // After the Hide above isPresent is false here, so each appearance adds the vehicle to
        // presentList once.
        if (!isPresent)
        {
            isPresent = true;
            if (!presentList.ContainsKey(trafficType))
            {
                presentList[trafficType] = new List<Vehicle>();
            }
            presentList[trafficType].Add(this);
        }

        pathPlanner.ResetAt(cell);

        int start, end;
        // The first visible column goes to the planner when it picks the target itself; an
        // explicit immediate target skips that choice.
        MapView.GetInstance().GetColumnsInView(out start, out end);
        if (immediateTarget == null)
        {
            pathPlanner.ChooseNextTarget(start);
        }
        else
        {
            pathPlanner.SetNextTarget(immediateTarget);
        }

        // Alignment fails when the target is none of the cell's neighbours; the vehicle is then
        // hidden, which also removes it from presentList.
        if (AlignOnAppear(pathPlanner.GetCurrentCell(), pathPlanner.GetTargetCell()))
        {
            lastCell = cell;
            state = State.DrivingToEdge;

            Debug.Log("Vehicle: " + name + " appears at " + CellName(cell));
            if (graphic != null)
            {
                graphic.UpdateNow();
            }

            if (onAppear != null)
            {
                onAppear();
            }
        }
        else
        {
            Debug.LogError("Vehicle hide immediately on appear!");
            Hide();
        }

        if (selectForDebug)
        {
            Debug.LogWarning("Vehicle appear");
        }
    }

    /// <summary>
    /// Puts the vehicle on the edge of from that it shares with the target, shifted sideways by the
    /// turn radius and facing into the target. Returns false only when to equals none of from.e,
    /// from.w, from.n and from.s, and in that case leaves the transform untouched.
    /// </summary>
    private bool AlignOnAppear(MapCell from, MapCell to)
    {
        float half = 0.5f;

        // Compute up vector for pivot 0 and 1
        Vector3 up = from.transformMatrix * Vector3.up;

        // Assumes transform is a square that is rotated at angle 0.
        // If, at a later point, we try to rotate transform, then the built-in logic for
        // translate, etc, will no longer work, and we will end up setting the forward
        // direction manually.

        Vector3 forward = Vector3.zero;
        Vector3 position;

        // Only consider cells that the vehicle might come from
        // Vehicles going N/S require half the turn radius, to left
        // Vehicles going E/W require half the turn radius, to top
        float turnRadius = -leftTurnPivot.localPosition.x;

        // The turn radius shifts the spawn point sideways from the edge midpoint.
        // Example: pivot x of -0.25 puts an eastbound vehicle at local (1, 0, 0.25) and a
        // westbound one at (0, 0, 0.75), both to the vehicle's right.
        if (to == from.e) // Vehicle comes from west side
        {
            position = new Vector3(1, 0, half - turnRadius);
            // Multiplying a Matrix4x4 by a Vector3 goes through a Vector4 with w 0, so only the
            // cell's rotation and scale apply, giving a world direction.
            forward = from.transformMatrix * Vector3.right;
        }
        else if (to == from.w) // Vehicle comes from east side
        {
            position = new Vector3(0, 0, half + turnRadius);
            forward = from.transformMatrix * Vector3.left;
        }
        else if (to == from.n) // Vehicle comes from south side
        {
            position = new Vector3(half + turnRadius, 0, 1);
            forward = from.transformMatrix * Vector3.forward;
        }
        else if (to == from.s) // Vehicle comes from north side
        {
            position = new Vector3(half - turnRadius, 0, 0);
            forward = from.transformMatrix * Vector3.back;
        }
        else
        {
            return false;
        }

        // Debug option that drops the sideways offset and spawns at the cell centre while keeping
        // the chosen heading.
        if (spawnUsingCenter)
        {
            position = new Vector3(half, 0, half);
        }

        // Stays the edge marker until the first edge arrival calls DetermineArrivalPoint.
        arrivalPoint = edgeArrivalPoint;

        // LookAt runs before the move and uses only position plus forward, so the orientation does
        // not depend on where the vehicle was parked.
        ownTransform.LookAt(ownTransform.position + forward, up);
        // MultiplyPoint3x4 includes the cell's translation, mapping the cell-local spawn point
        // into the world.
        ownTransform.position = (from.transformMatrix.MultiplyPoint3x4(position));

        return true;
    }

    /// <summary>
    /// Only newStartColumn is read from the arguments; it reaches the planner whenever a new target
    /// is chosen.
    /// </summary>
    public void OnMapViewUpdate(int newStartColumn, int newEndColumn, int changedStart, int changedEnd, MapView.MapViewEventType eventType)
    {
        if (!isPresent)
        {
            return;
        }

        if (selectForDebug)
        {
            Debug.LogWarning("Vehicle OnMapViewUpdate");
        }

        switch (state)
        {
            case State.DrivingToEdge:
            case State.DrivingToTarget:
                DrivingUpdate(newStartColumn);
                if (isPresent && graphic != null)
                {
                    graphic.UpdateNow();
                }
                break;
            case State.Turning:
                // A turn that finishes inside TurningUpdate switches to DrivingToEdge, and driving
                // continues in the same tick.
                TurningUpdate();
                if (state == State.DrivingToEdge || state == State.DrivingToTarget)
                {
                    DrivingUpdate(newStartColumn);
                }
                else if (isPresent && graphic != null)
                {
                    graphic.UpdateNow();
                }
                break;
        }
    }

    void StartTurning() // sets the things to do the the turning update from where we currently are
    {
        // change forward to the one you need
        currentCell = pathPlanner.GetCurrentCell();
        // GetTargetForward gives a cell-local axis, which the cell matrix turns into a world
        // heading.
        targetForward = GetTargetForward(currentCell, pathPlanner.GetTargetCell());
        targetForward = currentCell.transformMatrix * targetForward;

        // this case (or a little more lenient) occurs when we are driving in a straight line to the left cell edge, at the point of the 90 degree turn
        bool is180 = Vector3.Angle(targetForward, ownTransform.forward) > 140;

        // check to see if we've already had the 180 (bugfix for when we invert the plane and try to do 180s
        if(!had180 && is180)
        {
            had180 = true;
        }

        // The location of the turn pivot will be different in the 180 case
        if (is180 && rotateAroundCenterOn180)
        {
            // Turning in place: the pivot sits on the vehicle itself, so the vehicle rotates
            // around its own position.
            rotatingPivot.position = ownTransform.position;
        }
        else
        {
            if (is180)
            {
                // Nudges the heading 1 degree about world Y before the pivot copies it below.
                ownTransform.Rotate(0, -1, 0, Space.World);
            }

            // The left-turn arrival marker selects the left pivot; any other marker, including the
            // edge marker, selects the right one.
            if (arrivalPoint == leftTurnArrivalPoint)
            {
                rotatingPivot.position = leftTurnPivot.position;
            } else
            {
                rotatingPivot.position = rightTurnPivot.position;
            }
        }

        // The pivot takes the vehicle's heading before the vehicle becomes its child. Setting
        // parent keeps the world pose, so the vehicle's offset from the pivot stays fixed for the
        // whole turn.
        rotatingPivot.LookAt(rotatingPivot.position + ownTransform.forward, currentCell.up);
        ownTransform.parent = rotatingPivot;

        state = State.Turning;

        if (onSteerStart != null)
        {
            onSteerStart(is180);
        }

        // Takes the first rotation step in the same tick, after onSteerStart, so a turn that ends
        // at once raises onSteerEnd after it.
        TurningUpdate();
    }

    /// <summary>
    /// Advances the turn one step through MovementHelper, which rotates the pivot and so the
    /// vehicle. When the helper returns true, the vehicle is unparented, the arrival point resets
    /// to the left marker until the next edge arrival, and driving toward the next edge resumes.
    /// </summary>
    void TurningUpdate()
    {
        currentCell = pathPlanner.GetCurrentCell();
        if(MovementHelper.RotateForwardTowardsXYOnly(ref rotatingPivot, ref currentCell.transformMatrix, ref targetForward, ref horizontalRotSpeed, ref YOrientationChangeSpeed, ref currentCell.up))
        {
            StopTurning();

            arrivalPoint = leftTurnArrivalPoint;
            state = State.DrivingToEdge;

            if (onSteerEnd != null)
            {
                onSteerEnd();
            }
        }
    }

    /// <summary>
    /// Unparenting keeps the vehicle's world pose; the pivot object stays alive for the next turn.
    /// </summary>
    void StopTurning()
    {
        ownTransform.parent = null;
    }

    /// <summary>
    /// Moves the vehicle one step toward its waypoint. In DrivingToEdge the waypoint is the
    /// midpoint of the edge shared with the target, tracked by the edge marker; in DrivingToTarget
    /// it is the cell centre, tracked by the turn arrival marker. The vehicle is shifted by the
    /// marker-to-waypoint offset, so the marker, not the vehicle origin, lands on the waypoint.
    /// </summary>
    void DrivingUpdate(int newStartColumn)
    {
        targetCell = pathPlanner.GetTargetCell();
        currentCell = pathPlanner.GetCurrentCell();

        // Distance for this tick, with speed in world units per second.
        float moveDist = speed * Time.deltaTime;

        Vector3 nextWaypoint;
        Vector3 targetDelta;
        Transform nextWaypointTransform;

        if (state == State.DrivingToEdge)
        {
            nextWaypointTransform = edgeArrivalPoint;
            nextWaypoint = GetHalfWayPoint(currentCell, targetCell);
            targetDelta = nextWaypoint - edgeArrivalPoint.position;
        }
        else
        {
            nextWaypointTransform = arrivalPoint;
            nextWaypoint = currentCell.transformMatrix.MultiplyPoint3x4(localCellCenter);
            targetDelta = nextWaypoint - arrivalPoint.position;

            // Distance to center can be less than distance to edge
            // (if we rotate on turning, the turning circles radius is very large)
            // so make sure we always go to the edge first.
            targetDelta = Vector3Helper.FlattenY(targetDelta, currentCell.transformMatrix);
            // The flattened offset serves both as the steering direction and as the move applied
            // below.
            Vector3 lookDirectionDelta = targetDelta.normalized;

            // Update vehicle orientation
            MovementHelper.RotateForwardTowardsXOnly(ref ownTransform, ref lookDirectionDelta, ref YOrientationChangeSpeed, ref currentCell.up);
        }

        float distanceToWaypoint = targetDelta.magnitude;

        bool startTurning = false;
        bool move = true;
        bool isTargetWaypoint = false;
        MapCell arrivalCell = null;
        bool doArrivalAtEdgeEvent = false;
        
        // Both points go into the vehicle's local space, where z is forward. Once the waypoint's z
        // is smaller than the marker's, the marker has passed it, so distance and step are zeroed
        // to force the arrival branch. Example: marker z 0.3 and waypoint z 0.25 count as arrived.
        Vector3 localWaypoint = ownTransform.InverseTransformPoint(nextWaypoint);
        Vector3 localArrivalPoint = ownTransform.InverseTransformPoint(nextWaypointTransform.position);
        if (localWaypoint.z < localArrivalPoint.z) // working out if it's in front of the transform
        {
            distanceToWaypoint = 0;
            moveDist = 0;
        }

        // Arrival happens when the remaining distance fits in this tick's step.
        if (distanceToWaypoint <= moveDist)
        {
            if (state == State.DrivingToEdge)
            {
                // At the edge, the planner picks the next target from the first visible column and
                // both cells are read again, since the choice can change them; the arrival marker
                // is then set for the coming turn.
                lastCell = currentCell;
                pathPlanner.ChooseNextTarget(newStartColumn);
                targetCell = pathPlanner.GetTargetCell();
                currentCell = pathPlanner.GetCurrentCell();

                DetermineArrivalPoint(lastCell, currentCell, targetCell);
                state = State.DrivingToTarget;

                Debug.Log("Vehicle: " + name + " enters " + CellName(currentCell));
                doArrivalAtEdgeEvent = true;
            }
            else
            {
                // At the centre, the turn starts this tick and onArrivedAtCell reports the cell.
                arrivalCell = currentCell;
                targetCell = pathPlanner.GetTargetCell();

                move = true;
                startTurning = true;

                if (state == State.DrivingToTarget)
                {
                    isTargetWaypoint = true;
                }
            }
        }

        if (move)
        {
            // MoveTowards caps the step at moveDist, so a far waypoint is approached gradually and
            // a near one is not overshot; with moveDist 0 the vehicle stays put.
            ownTransform.position = Vector3.MoveTowards(ownTransform.position, ownTransform.position + targetDelta, moveDist);
        }

        if (state != State.Stopped && startTurning)
        {
            StartTurning();
        }

        // Events fire after the state has changed, so a handler that calls Stop records Turning or
        // DrivingToTarget as the state to resume.
        if (isTargetWaypoint)
        {
            if (onArrivedAtCell != null)
            {
                onArrivedAtCell(arrivalCell);
            }
        }

        if (doArrivalAtEdgeEvent)
        {
            if (onArrivedAtEdge != null)
            {
                onArrivedAtEdge();
            }
        }
    }

    /// <summary>
    /// Detaches the vehicle from any turn pivot, clears the planner, shows particles at the last
    /// position, parks the vehicle far above the map and unregisters it. When the vehicle is not
    /// present, every step still runs and only the log is skipped.
    /// </summary>
    public virtual void Hide()
    {
        if (selectForDebug)
        {
            Debug.LogWarning("Vehicle hide");
        }
        if (isPresent)
        {
            Debug.Log("Vehicle: " + name + " hides");
        }
        ownTransform.parent = null;
		pathPlanner.TakeOffMap();

        // The particles are shown before the move below, so they appear where the vehicle was.
        PoofAwayParticles.GetInstance().ShowAt(ownTransform.position, ownTransform.up);

        ownTransform.position = new Vector3(0, 10000, 0);

        state = State.None;
        isPresent = false;
        if (presentList.ContainsKey(trafficType))
        {
            presentList[trafficType].Remove(this);
        }

        if (graphic != null)
        {
            graphic.UpdateNow();
        }

        if (onDissappear != null)
        {
            onDissappear();
        }
    }

    public void RepositionAndDriveToTarget(Vector3 position, Quaternion rotation)
    {
        RepositionAndDriveToTarget(position, rotation, null);
    }


    /// <summary>
    /// Places the vehicle at the given pose and goes straight to DrivingToTarget with a newly
    /// chosen or given target. lastCell comes from the currentCell cached by the latest driving or
    /// turning tick, and no events are raised.
    /// </summary>
    public void RepositionAndDriveToTarget(Vector3 position, Quaternion rotation, MapCell immediateTarget)
    {
        ownTransform.parent = null;

        int start, end;
        MapView.GetInstance().GetColumnsInView(out start, out end);

        lastCell = currentCell;
        if (immediateTarget == null)
        {
            pathPlanner.ChooseNextTarget(start);
        } else
        {
            pathPlanner.SetNextTarget(immediateTarget);
        }

        targetCell = pathPlanner.GetTargetCell();
        currentCell = pathPlanner.GetCurrentCell();

        DetermineArrivalPoint(lastCell, currentCell, targetCell);

		// Projects the position onto the cell plane by zeroing its cell-local y. Example:
		// cell-local (0.4, 0.2, 0.7) becomes (0.4, 0, 0.7) before mapping back to world.
		position = currentCell.transformMatrix.inverse.MultiplyPoint3x4(position);
		position.y = 0;
		position = currentCell.transformMatrix.MultiplyPoint3x4(position);

        ownTransform.position = position;
        ownTransform.rotation = rotation;

        if (graphic != null)
        {
            graphic.UpdateNow();
        }

        state = State.DrivingToTarget;
    }

    /// <summary>
    /// True when at least one vehicle of the type is registered; a type that was never used has no
    /// list and gives false.
    /// </summary>
    public static bool IsInstancePresent(MapCell.TrafficType trafficType)
    {
        List<Vehicle> list;
        if (presentList.TryGetValue(trafficType, out list))
        {
            return list.Count > 0;
        }

        return false;
    }

    /// <summary>
    /// Restores the state saved by Stop; from any other state it only logs a warning.
    /// </summary>
    public void Resume()
    {
        if (state == State.Stopped)
        {
            state = stateBeforeStop;
            Debug.Log("Vehicle: " + name + " drives on");
            if (onResume != null)
            {
                onResume();
            }
        }
        else
        {
            Debug.LogWarning("Vehicle.Resume: Currently not in stopped state!");
        }
    }

    public void Stop()
    {
        // A second Stop keeps the state from before the first, so one Resume drives on.
        if (state != State.Stopped)
        {
            stateBeforeStop = state;
        }
        state = State.Stopped;
        Debug.Log("Vehicle: " + name + " stops at " + CellName(GetCurrentCell()));
        if (onStop != null)
        {
            onStop();
        }
    }


    private Vector3 GetTargetForward(MapCell currentCell, MapCell targetCell) // gets the local forward direction towards the target cell
    {
        if(targetCell == currentCell.s)
        {
            return Vector3.back;
        }
        if (targetCell == currentCell.n)
        {
            return Vector3.forward;
        }
        if (targetCell == currentCell.w)
        {
            return Vector3.left;
        }
        // East otherwise
        return Vector3.right;
    }

    // For turning in the middle of the map
    Vector3 GetHalfWayPoint(MapCell from, MapCell to)
    {
        // Picks the midpoint of the shared edge in cell-local coordinates and maps it to world.
        // Example: to == from.e gives local (1, 0, 0.5). A to that matches no neighbour leaves
        // local (0, 0, 0).
        local = Vector3.zero;

        if (to == from.e)
        {
            local.x = 1;
            local.z = 0.5f;
        }
        else if (to == from.s)
        {
            local.x = 0.5f;
            local.z = 0;
        }
        else if (to == from.w)
        {
            local.x = 0;
            local.z = 0.5f;
        }
        else if (to == from.n)
        {
            local.x = 0.5f;
            local.z = 1;
        }

		local = from.transformMatrix.MultiplyPoint3x4(local);

        return local;
    }

    /// <summary>
    /// The four listed pairs are right turns, with north along local +z and east along +x. For
    /// example, a vehicle that enters from the west heading east and leaves to the south turns
    /// right. Straight runs, left turns and U-turns fall through to the left marker.
    /// </summary>
    void DetermineArrivalPoint(MapCell last, MapCell current, MapCell target)
    {
        if (last == current.w && target == current.s)
        {
            arrivalPoint = rightTurnArrivalPoint;
        } else if (last == current.e && target == current.n)
        {
            arrivalPoint = rightTurnArrivalPoint;
        } else if (last == current.n && target == current.w)
        {
            arrivalPoint = rightTurnArrivalPoint;
        } else if (last == current.s && target == current.e)
        {
            arrivalPoint = rightTurnArrivalPoint;
        } else
        {
            arrivalPoint = leftTurnArrivalPoint;
        }
    }

    static string CellName(MapCell cell)
    {
        return cell == null ? "no cell" : cell.ToString();
    }

    /// <summary>
    /// Undoes Awake and Start: unregisters the vehicle, unsubscribes from the map view and destroys
    /// the separate pivot object.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (presentList.ContainsKey(trafficType))
        {
            presentList[trafficType].Remove(this);
        }
        MapView.GetInstance().onUpdate -= OnMapViewUpdate;
        if (rotatingPivot != null)
        {
            Destroy(rotatingPivot.gameObject);
        }
    }

    /// <summary>
    /// Editor aid that draws a one-unit blue vertical line at each assigned turn pivot and turn
    /// arrival marker.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        if (leftTurnPivot != null)
        {
            Gizmos.DrawLine(leftTurnPivot.position, leftTurnPivot.position + Vector3.up);
        }

        if (rightTurnPivot != null)
        {
            Gizmos.DrawLine(rightTurnPivot.position, rightTurnPivot.position + Vector3.up);
        }

        if (rightTurnArrivalPoint != null)
        {
            Gizmos.DrawLine(rightTurnArrivalPoint.position, rightTurnArrivalPoint.position + Vector3.up);
        }

        if (leftTurnArrivalPoint != null)
        {
            Gizmos.DrawLine(leftTurnArrivalPoint.position, leftTurnArrivalPoint.position + Vector3.up);
        }
    }
}
