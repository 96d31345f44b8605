using UnityEngine;

// Part of the Match related code, this class is responsible for updating the right stuff for the traffic management side of the game.
public class RoadSolver
{
    #region Singleton
    private static RoadSolver instance;
    #endregion

    // Timeer vars
    private float timeSpent;

    // Flag
    private bool ignoreSolveRequests;

    // Vars
    private MapCell cell;

    // Timer smash!
    private float startTime;

    // Var
    private MapCell.TrafficType deletedTrafficType;

    #region Constructeur
    private RoadSolver()
    {

    }
    #endregion


    #region Singleton methods
    public static RoadSolver GetInstance()
    {
        if(instance == null)
        {
            instance = new RoadSolver();
        }

        return instance;
    }
    #endregion


    #region Solving


    public void SolveTrafficAdd(MapCell cell, OnDetermineMapSingleIDUpdate callback)
    {
        // Requests made while a solve is running, such as from inside the callback, are dropped.
        if(ignoreSolveRequests)
        {
            return;
        }

        // No traffic type? Don't bother
        if(cell == null || cell.trafficType == MapCell.TrafficType.None || cell.trafficType == MapCell.TrafficType.Boat)
        {
            return;
        }

        // Assume vertical/horizontal
        cell.buildingSubID = 0;

        startTime = Time.realtimeSinceStartup;
        ignoreSolveRequests = true;

        SolveLoop(cell, true, callback);

        ignoreSolveRequests = false;

        timeSpent = Time.realtimeSinceStartup - startTime;
    }

    /// <summary>
    /// The cell's building and traffic are blanked while its four neighbours are solved, so none of
    /// them link back to it. Only buildingID is restored afterwards; trafficType stays None.
    /// </summary>
    public void SolveTrafficDelete(MapCell cell, OnDetermineMapSingleIDUpdate callback)
    {
        if(ignoreSolveRequests)
        {
            return;
        }

        // No traffic type? Don't bother
        if(cell == null || cell.trafficType == MapCell.TrafficType.None || cell.trafficType == MapCell.TrafficType.Boat)
        {
            return;
        }
        startTime = Time.realtimeSinceStartup;
        ignoreSolveRequests = true;

        BuildingType prevType = cell.buildingID;
        cell.buildingID = BuildingType.None;
        deletedTrafficType = cell.trafficType;
        cell.trafficType = MapCell.TrafficType.None;

        // Solve neighbours
        SolveLoop(cell.n, false, callback);
        SolveLoop(cell.e, false, callback);
        SolveLoop(cell.s, false, callback);
        SolveLoop(cell.w, false, callback);
        cell.buildingID = prevType;

        ignoreSolveRequests = false;
        timeSpent = Time.realtimeSinceStartup - startTime;
        Debug.Log("SolveTrafficDelete took " + timeSpent + "s");
    }

    /// <summary>
    /// Reports the cell's current building, with the new connection type as its sub ID.
    /// </summary>
    private void CheckSpecialAndCallback(MapCell cell, TrafficConnectionType desiredType, OnDetermineMapSingleIDUpdate callback)
    {
        callback(cell, cell.buildingID,  (int)desiredType);
    }
 
    // Below method uses some internal convention, we only check roads and rail.
    // Raods can connect with every type, where rail can never connect with other, but can with crossings.
    // trains have priority 50, causing roads to adapt to twists and bends of traffic.
    private bool IsType(MapCell cell, MapCell.TrafficType type)
    {
        return cell != null && cell.trafficType == type;
    }

    /// <summary>
    /// With sub ID 0, north and west are tested with Road passed and south and east without it; any
    /// other sub ID swaps the pairs. One link on any side is enough.
    /// </summary>
    private bool IsCrossingConnected(MapCell cell)
    {
        bool connN;
        bool connS;
        bool connE;
        bool connW;

        if(cell.buildingSubID == 0)
        {
            connN = MapCellHelper.CanTrafficConnect(cell, cell.n, MapCell.TrafficType.Road);
            connS = MapCellHelper.CanTrafficConnect(cell, cell.s);
            connE = MapCellHelper.CanTrafficConnect(cell, cell.e);
            connW = MapCellHelper.CanTrafficConnect(cell, cell.w, MapCell.TrafficType.Road);
        } else {
            connN = MapCellHelper.CanTrafficConnect(cell, cell.n);
            connS = MapCellHelper.CanTrafficConnect(cell, cell.s, MapCell.TrafficType.Road);
            connE = MapCellHelper.CanTrafficConnect(cell, cell.e, MapCell.TrafficType.Road);
            connW = MapCellHelper.CanTrafficConnect(cell, cell.w);
        }


        return connN || connE || connW || connS;
    }

    /// <summary>
    /// Sub ID 0 tests only the west-east axis, and any other value tests only north-south.
    /// </summary>
    private bool IsStraightConnected(MapCell cell, MapCell.TrafficType trafficType)
    {
        bool connN;
        bool connS;
        bool connE;
        bool connW;

        if(cell.buildingSubID == 0)
        {
            connE = MapCellHelper.CanTrafficConnect(cell, cell.e);
            connW = MapCellHelper.CanTrafficConnect(cell, cell.w);
            connN = connS = false;
        } else {
            connN = MapCellHelper.CanTrafficConnect(cell, cell.n);
            connS = MapCellHelper.CanTrafficConnect(cell, cell.s);
            connW = connE = false;
        }
        return connN || connE || connW || connS;
    }

    /// <summary>
    /// Leaves the crossing alone and returns false when it already links on any side. Rail and road
    /// map toHorizontal to opposite axes: rail gives Horizontal and road gives Vertical.
    /// </summary>
    private bool TryReAlignCrossing(MapCell cell, MapCell.TrafficType trafficType, bool toHorizontal,  OnDetermineMapSingleIDUpdate callback)
    {
        // When we are talking about crossings, we need to check if any straight line could be connected (In cases of two avenues, needed to change the crossing so both are connected)
        if(IsCrossingConnected(cell))
        {
            return false;
        }

        TrafficConnectionType type;

        if(trafficType == MapCell.TrafficType.Rail)
        {
            type = toHorizontal ? TrafficConnectionType.Horizontal : TrafficConnectionType.Vertical;
        } else {
            type = toHorizontal ? TrafficConnectionType.Vertical : TrafficConnectionType.Horizontal;
        }

        CheckSpecialAndCallback(cell, type, callback);
        return true;
    }



    // isHorizontalNeighbour is named to indicate that the neighbours east and west part is queried. This method should change a neighbour river / road into a matching bend piece
    // naturally transforming riverbend - riverstraight - riverbend into a straight horizontal river.
    private bool AlignNeighbour(MapCell cell, bool isHorizontalNeighbour, OnDetermineMapSingleIDUpdate callback, MapCell.TrafficType trafficType)
    {

        if(cell == null) return false;

        bool endCalculation;

        // Horizontal here means there was a connection on the shared west east axis, adapt to horizontal.
        // and vice versa
        TrafficConnectionType adaptTrafficSubbuildingID = isHorizontalNeighbour ? TrafficConnectionType.Horizontal : TrafficConnectionType.Vertical;

        MapCell.TrafficType usedTrafficType = cell.trafficType;
        bool isCrossing = cell.buildingID == BuildingType.TrainCrossing;

        if(isCrossing)
        {
            // A crossing reports the traffic type on the axis being queried: east for a horizontal
            // neighbour, south for a vertical one.
            usedTrafficType = MapCellHelper.GetTrafficTypeForCrossing(cell, isHorizontalNeighbour ? MapCellHelper.Direction.E: MapCellHelper.Direction.S);
        }

        // Guard against sub crossings, if there is no need to change the subID, move on.
        if(cell == null) endCalculation = false;
        else if(usedTrafficType != trafficType)
        {
            if(isCrossing)
            {
                endCalculation = TryReAlignCrossing(cell, trafficType, isHorizontalNeighbour, callback);
            } else {
                endCalculation = false;
            }
        } else if(!cell.straightTrafficConnectionOnly)
        {
            endCalculation = true;
        }

        // We cannot change stuff on a crossing, don't bother
        else if(cell.buildingSubID != 0 && cell.buildingSubID != 1)
        {
            // Sub IDs other than 0 and 1 are set back to the straight piece along the shared axis.
            CheckSpecialAndCallback(cell, adaptTrafficSubbuildingID, callback);
            endCalculation = true;
        }
        else if(isCrossing)
        {
            endCalculation = true;
        }
        // In the center of these loops, the target tile has both vertical and horizontal tiles with prio 2 for roads, so we can change them into corners without removing parts.
        else if(isHorizontalNeighbour && cell.buildingSubID == 1)
        {
            // Determine if the currently processed cell has a vertical neighbour as well
            bool hasSouth = MapCellHelper.CanTrafficConnect(cell, cell.s);
            bool hasNorth = MapCellHelper.CanTrafficConnect(cell, cell.n);


            // A vertical straight that still links north or south keeps its shape and does not
            // count toward this side.
            if(hasSouth || hasNorth)
            {
                // Keep this one as is, edge case.
                endCalculation = false;
            } else {
                CheckSpecialAndCallback(cell, adaptTrafficSubbuildingID, callback);
                endCalculation = true;
            }
        }
        else if(!isHorizontalNeighbour && cell.buildingSubID == 0)
        {
            // Determine if the currently processed cell has a horizontal neighbour as well
            bool hasWest = MapCellHelper.CanTrafficConnect(cell, cell.w);
            bool hasEast = MapCellHelper.CanTrafficConnect(cell, cell.e);

            if(hasWest || hasEast)
            {
                // Keep this one as is, edge case.
                endCalculation = false;
            } else {
                CheckSpecialAndCallback(cell, adaptTrafficSubbuildingID, callback);
                endCalculation = true;
            }
        }

        // If a bend tile (3) was present, leave it be. It's a significant change.
        else
        {
            endCalculation = true;
        }


        
        return endCalculation;
    }

    /// <summary>
    /// Decides which sides of a traffic cell link to neighbours and reports the matching shape.
    /// Aligning a neighbour can itself fire callbacks before the cell's own shape is reported.
    /// </summary>
    private void SolveLoop(MapCell cell, bool solveNeighbours, OnDetermineMapSingleIDUpdate callback)
    {
        // No traffic type? Don't bother
        if(cell == null || cell.trafficType == MapCell.TrafficType.None || cell.trafficType == MapCell.TrafficType.Boat)
        {
            return;
        }

        // Keep track of subID to determine if solution changes
        int prevSubID = cell.buildingSubID;

        bool n, w, e, s;
        bool matchedNeighbour;
        n = w = e = s = false;
        matchedNeighbour = false;

        // A straight-only cell keeps its axis when it is already connected along it. Otherwise
        // neighbours are aligned east and west first, and north and south only if neither of those
        // aligned.
        if(cell.straightTrafficConnectionOnly)
        {
            if (cell.buildingID == BuildingType.TrainCrossing) {
                if (IsCrossingConnected (cell)) {
                    matchedNeighbour = false;
                } else {
                    w = AlignNeighbour (cell.w, true, callback, MapCell.TrafficType.Rail);
                    e = AlignNeighbour (cell.e, true, callback, MapCell.TrafficType.Rail);

                    if (!w && !e) {
                        s = AlignNeighbour (cell.s, false, callback, MapCell.TrafficType.Rail);
                        n = AlignNeighbour (cell.n, false, callback, MapCell.TrafficType.Rail);

                        if (!s && !n) {
                            matchedNeighbour = false;
                        } else {
                            matchedNeighbour = true;
                        }
                    } else {
                        matchedNeighbour = true;
                    }

                    // A crossing tries rail neighbours first, and road neighbours only when no
                    // rail side aligned.
                    if (!matchedNeighbour) {
                        w = AlignNeighbour (cell.w, true, callback, MapCell.TrafficType.Road);
                        e = AlignNeighbour (cell.e, true, callback, MapCell.TrafficType.Road);

                        if (!w && !e) {
                            s = AlignNeighbour (cell.s, false, callback, MapCell.TrafficType.Road);
                            n = AlignNeighbour (cell.n, false, callback, MapCell.TrafficType.Road);

                            if (!s && !n) {
                                matchedNeighbour = false;
                            } else {
                                matchedNeighbour = true;
                            }
                        } else {
                            matchedNeighbour = true;
                        }

                        if (matchedNeighbour) {
                            // A road link turns the crossing's flags to the other axis: roads
                            // aligned west or east leave n and s set and w and e cleared.
                            if (w || e) {
                                w = e = false;
                                s = n = true;
                            } else {
                                w = e = true;
                                s = n = false;
                            }
                        }
                    }
                }
            } else {
                if (IsStraightConnected (cell, cell.trafficType)) {

                    matchedNeighbour = false;
                } else {
                    w = AlignNeighbour (cell.w, true, callback, cell.trafficType);
                    e = AlignNeighbour (cell.e, true, callback, cell.trafficType);

                    if (!w && !e) {
                        s = AlignNeighbour (cell.s, false, callback, cell.trafficType);
                        n = AlignNeighbour (cell.n, false, callback, cell.trafficType);

                        if (!s && !n) {
                            matchedNeighbour = false;
                        } else {
                            matchedNeighbour = true;
                        }
                    } else {
                        matchedNeighbour = true;
                    }
                }
            }

            // With no aligned neighbour, the current sub ID keeps the axis: 0 means west-east and
            // any other value means north-south. A realigned neighbour forces the neighbour
            // re-solve below.
            if(!matchedNeighbour)
            {
                if(cell.buildingSubID == 0)
                {
                    w = e = true;
                    s = n = false;
                } else {
                    w = e = false;
                    s = n = true;
                }
            } else {
                solveNeighbours = true;
            }
        } else {
            w = AlignNeighbour(cell.w, true, callback, cell.trafficType);
            e = AlignNeighbour(cell.e, true, callback, cell.trafficType);
            s = AlignNeighbour(cell.s, false, callback, cell.trafficType);
            n = AlignNeighbour(cell.n, false, callback, cell.trafficType);
        }

        // Check if path is created
        if (!s && !n && !w && !e) {
            // Without links, sub IDs 0 and 1 stay as they are, and any other shape falls back to
            // horizontal.
            switch (cell.buildingSubID) {
            case 0:
            case 1:
                break;
            default:
                CheckSpecialAndCallback (cell, TrafficConnectionType.Horizontal, callback);
                break;
            }
        }
        else if(!s && !n)
        {
            // Make sure the current item is horizontal
            CheckSpecialAndCallback(cell, TrafficConnectionType.Horizontal,callback);
        } else if(!w&& !e)
        {
            CheckSpecialAndCallback(cell, TrafficConnectionType.Vertical,callback);
        }   

        // Solve cell type
        // Cross road
        if(w && e && s && n)
        {
            // Only cells with three or four links, or a corner, reach these cases; single links
            // and opposite links were settled above.
            CheckSpecialAndCallback(cell, TrafficConnectionType.CrossRoad, callback);
        }

        // T split bottom
        else if(w && e && !s && n)
        {
            CheckSpecialAndCallback(cell, TrafficConnectionType.TNorth, callback);
        }

        // T split top
        else if(w && e && s && !n)
        {
            CheckSpecialAndCallback(cell, TrafficConnectionType.TSouth, callback);
        }

        // T split right
        else if(!w && e && s && n)
        {
            CheckSpecialAndCallback(cell, TrafficConnectionType.TEast, callback);
        }

        // T split left
        else if(w && !e && s && n)
        {
            CheckSpecialAndCallback(cell, TrafficConnectionType.TWest, callback);
        }

        // Corner (west)(north)
        else if(w && !e && !s && n)
        {
            CheckSpecialAndCallback(cell, TrafficConnectionType.BendWN, callback);
        }

        // Corner (west)(south)
        else if(w && !e && s && !n)
        {
            CheckSpecialAndCallback(cell, TrafficConnectionType.BendWS, callback);
        }

        // Corner (north)(east)
        else if(!w && e && !s && n)
        {
            CheckSpecialAndCallback(cell, TrafficConnectionType.BendNE, callback);
        }

        // Corner (south)(east)
        else if(!w && e && s && !n)
        {
            CheckSpecialAndCallback(cell, TrafficConnectionType.BendSE, callback);
        }


        // Forward a solve for neighbours that are updated
        if(solveNeighbours)
        {
            // Neighbours are re-solved with solveNeighbours false, so a change spreads only one
            // ring out per request.
            TrySingleSolve(cell.n, callback);
            TrySingleSolve(cell.e, callback);
            TrySingleSolve(cell.w, callback);
            TrySingleSolve(cell.s, callback);
        }

    }

    private void TrySingleSolve(MapCell cell, OnDetermineMapSingleIDUpdate callback)
    {
        if(cell != null)
        {
            // No recursion
            SolveLoop(cell, false, callback);
        }
    }
    #endregion
}
