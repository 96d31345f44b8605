/// <summary>
/// What a rule builds; MatchSolver fills it when a rule is registered.
/// </summary>
public class BuildingData
{
    public int width;
    public int height;
    /// <summary>
    /// The sub ID is picked at random below this amount.
    /// </summary>
    public int randomAmount;
    public BuildingType buildingID;
    public bool isWater;
    public bool straightTrafficOnly;
    public bool isWalkable;
    public MapCell.TrafficType trafficType;
    public MatchSolver.MatchData matchData;
}
