using System.Collections.Generic;

/// <summary>
/// What stands on or moves over a cell.
/// </summary>
public partial class MapCell
{
    /// <summary>
    /// Never replaced: TrainCrossingLogic keeps a reference to the list.
    /// </summary>
    public List<Vehicle> vehicles = new List<Vehicle>();
    public List<GameAnimal> occupants = new List<GameAnimal>();
}
