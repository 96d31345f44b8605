/*
 * Lays out the two road pieces of a tunnel tile, each covering half the cell: a half lies flat at
 * y -0.5 beside a tunnel neighbour with the same sub-ID and is tilted and lengthened otherwise.
 * buildingSubID 0 checks west and east and stretches along x, sub-ID 1 checks south and north and
 * stretches along z, and other values leave the roads alone. Slope angles and scales are static
 * and computed by the first Initialize. A static House.onAppearAny handler, subscribed once and
 * dropped when the quit completes, realigns the tunnel neighbours of any house that appears.
 */
using UnityEngine;

public class TunnelLogic : HouseLogic {
    [SerializeField] Transform roadA = null;
    [SerializeField] Transform roadB = null;
    House house;

    /// <summary>
    /// 1e8 is above 360 degrees and marks the values below as not yet computed; after
    /// DoPreCalculations hAngle is -45, so the check in Initialize no longer passes.
    /// </summary>
    static float hAngle = 1e8f;
    static float hScale;
    static float vAngle;
    static float vScale;
    static float normalVScale;
    static float normalHScale;

    /// <summary>
    /// listeningForChanges stops the static handler from being added once per tunnel;
    /// ignoreAppearEvents blocks re-entry while neighbours are realigned.
    /// </summary>
    static bool listeningForChanges = false;
    static bool ignoreAppearEvents = false;

    public override void Initialize( House _house ) {
        base.Initialize( _house );
        house = _house;
        house.onAppear += OnAppear;
        if (hAngle > 360) {
            DoPreCalculations();
        }
        if (!listeningForChanges) {
            // OnGameQuit removes both subscriptions and clears the flag, so the first tunnel of
            // the next game adds them again.
            CityBuilderGame.GetInstance().onGameQuit += OnGameQuit;
            House.onAppearAny += OnAppearAny;
            listeningForChanges = true;
        }
    }

    void DoPreCalculations() {
        // atan2(-0.5, 0.5) is -45 degrees and the vector (0.5, -0.5) has length about 0.7071, so a
        // half-cell piece is turned 45 degrees and scaled from 0.5 to 0.7071 to span a 0.5 run
        // with a 0.5 drop.
        normalHScale = 0.5f;
        hAngle = Mathf.Atan2( -.5f , .5f ) * Mathf.Rad2Deg;
        hScale = new Vector3( .5f , -.5f ).magnitude;
        normalVScale = 0.5f;
        // With normalVScale at 0.5, the vertical case gets the same -45 degrees and 0.7071 as the
        // horizontal one.
        vAngle = Mathf.Atan2( -.5f , 1 * normalVScale ) * Mathf.Rad2Deg;
        vScale = new Vector3( .5f , -.5f ).magnitude;
    }

    void OnAppear( House.AppearanceEvent e ) {
        // Realigns on every appearance event type, not only on one of them.
        AlignRoad();
    }

    public void AlignRoad() {
        MapCell cell = house.GetCurrentCell();
        if (house.buildingSubID == 0) {
            // A neighbour counts only if it is a tunnel whose buildingSubID equals this cell's, so
            // a tunnel with a different sub-ID leaves this end tilted.
            var fromwest = cell.w != null && 
                VehicleTunnelBridgeHelper.isTunnel( cell.w ) &&
                cell.buildingSubID == cell.w.buildingSubID;
            var toeast = cell.e != null && 
                VehicleTunnelBridgeHelper.isTunnel( cell.e ) &&
                cell.buildingSubID == cell.e.buildingSubID;
            // Both ends continue into tunnels, so both halves lie flat at y -0.5 with scale 0.5
            // along x, roadA from x 0 and roadB from x 0.5.
            if (fromwest && toeast) {
                roadA.localPosition = new Vector3( 0 , -.5f , 0 );
                roadA.localRotation = Quaternion.identity;
                roadA.localScale = new Vector3( normalHScale, 1 , 1 );

                roadB.localPosition = new Vector3( .5f , -.5f , 0 );
                roadB.localRotation = Quaternion.identity;
                roadB.localScale = new Vector3( normalHScale , 1 , 1 );
            } else if (!fromwest && toeast) {
                roadA.localPosition = new Vector3( 0 , 0 , 0 );
                roadA.localRotation = Quaternion.Euler( 0 , 0 , hAngle );
                roadA.localScale = new Vector3( hScale , 1 , 1 );

                roadB.localPosition = new Vector3( .5f , -.5f , 0 );
                roadB.localRotation = Quaternion.identity;
                roadB.localScale = new Vector3( normalHScale , 1 , 1 );
            } else if (fromwest && !toeast) {
                roadA.localPosition = new Vector3( 0 , -.5f , 0 );
                roadA.localRotation = Quaternion.identity;
                roadA.localScale = new Vector3( normalHScale , 1 , 1 );

                roadB.localPosition = new Vector3( .5f , -.5f , 0 );
                roadB.localRotation = Quaternion.Euler( 0 , 0 , -hAngle );
                roadB.localScale = new Vector3( hScale , 1 , 1 );
            } else {
                roadA.localPosition = new Vector3( 0 , 0 , 0 );
                roadA.localRotation = Quaternion.Euler( 0 , 0 , hAngle );
                roadA.localScale = new Vector3( hScale , 1 , 1 );

                roadB.localPosition = new Vector3( .5f , -.5f , 0 );
                roadB.localRotation = Quaternion.Euler( 0 , 0 , -hAngle );
                roadB.localScale = new Vector3( hScale , 1 , 1 );
            }
        } else if (house.buildingSubID == 1) {
            // Same four cases with south in place of west and north in place of east; pieces tilt
            // about x, stretch along z, and roadB sits at z 0.5.
            var fromsouth = cell.s != null &&
                VehicleTunnelBridgeHelper.isTunnel( cell.s ) &&
                cell.buildingSubID == cell.s.buildingSubID;
            var tonorth = cell.n != null &&
                VehicleTunnelBridgeHelper.isTunnel( cell.n ) &&
                cell.buildingSubID == cell.n.buildingSubID;
            if (fromsouth && tonorth) {
                roadA.localPosition = new Vector3( 0 , -.5f , 0 );
                roadA.localRotation = Quaternion.identity;
                roadA.localScale = new Vector3( 1 , 1, normalVScale );

                roadB.localPosition = new Vector3( 0 , -.5f , .5f );
                roadB.localRotation = Quaternion.identity;
                roadB.localScale = new Vector3( 1 , 1 , normalVScale );
            } else if (!fromsouth && tonorth) {
                roadA.localPosition = new Vector3( 0 , 0 , 0 );
                roadA.localRotation = Quaternion.Euler( -vAngle , 0 , 0 );
                roadA.localScale = new Vector3( 1 , 1 , vScale );

                roadB.localPosition = new Vector3( 0 , -.5f , .5f );
                roadB.localRotation = Quaternion.identity;
                roadB.localScale = new Vector3( 1 , 1 , normalVScale );
            } else if (fromsouth && !tonorth) {
                roadA.localPosition = new Vector3( 0 , -.5f , 0 );
                roadA.localRotation = Quaternion.identity;
                roadA.localScale = new Vector3( 1 , 1 , normalVScale );

                roadB.localPosition = new Vector3( 0 , -.5f , .5f );
                roadB.localRotation = Quaternion.Euler( vAngle , 0 , 0 );
                roadB.localScale = new Vector3( 1 , 1 , vScale );
            } else {
                roadA.localPosition = new Vector3( 0 , 0 , 0 );
                roadA.localRotation = Quaternion.Euler( -vAngle , 0 , 0 );
                roadA.localScale = new Vector3( 1 , 1 , vScale );

                roadB.localPosition = new Vector3( 0 , -.5f , .5f );
                roadB.localRotation = Quaternion.Euler( vAngle , 0 , 0 );
                roadB.localScale = new Vector3( 1 , 1 , vScale );
            }
        }
    }

    static void OnAppearAny( House house , House.AppearanceEvent e ) {
        // Any onAppearAny raised while the neighbours below are being realigned returns here
        // instead of recursing.
        if (ignoreAppearEvents) return;
        MapCell cell = house.GetCurrentCell();
        if (cell == null) {
            Debug.LogError( "TunnelLogic.OnAppearAny: Cell is null!, ignoring" );
            return;
        }
        ignoreAppearEvents = true;
        // Every neighbour that is a tunnel with a building whose logic is a TunnelLogic is
        // realigned; the appearing house's own roads are handled by its instance OnAppear.
        TunnelLogic tunLogic;
        //update the neighbours
        if (cell.e != null && VehicleTunnelBridgeHelper.isTunnel( cell.e ) &&
            cell.e.building != null) {
            tunLogic = cell.e.building.GetLogic() as TunnelLogic;
            if (tunLogic != null) {
                tunLogic.AlignRoad();
            }
        }
        if (cell.w != null && VehicleTunnelBridgeHelper.isTunnel( cell.w ) &&
            cell.w.building != null ) {
            tunLogic = cell.w.building.GetLogic() as TunnelLogic;
            if (tunLogic != null) {
                tunLogic.AlignRoad();
            }
        }
        if (cell.s != null && VehicleTunnelBridgeHelper.isTunnel( cell.s ) &&
            cell.s.building != null ) {
            tunLogic = cell.s.building.GetLogic() as TunnelLogic;
            if (tunLogic != null) {
                tunLogic.AlignRoad();
            }
        }
        if (cell.n != null && VehicleTunnelBridgeHelper.isTunnel( cell.n ) &&
            cell.n.building != null) {
            tunLogic = cell.n.building.GetLogic() as TunnelLogic;
            if (tunLogic != null) {
                tunLogic.AlignRoad();
            }
        }

        ignoreAppearEvents = false;
    }

    static void OnGameQuit( CityBuilderGame.QuitState state ) {
        // Only QuitComplete unsubscribes; other quit states keep the handler and the flag.
        if (state == CityBuilderGame.QuitState.QuitComplete) {
            House.onAppearAny -= OnAppearAny;
            CityBuilderGame.GetInstance().onGameQuit -= OnGameQuit;
            listeningForChanges = false;
        }
    }
}
