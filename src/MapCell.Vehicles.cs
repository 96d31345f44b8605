using System.Collections.Generic;

/// <summary>
/// The vehicles on or driving into a cell.
/// </summary>
public partial class MapCell
{
    /// <summary>
    /// Never replaced: TrainCrossingLogic keeps a reference to the list.
    /// </summary>
    public List<Vehicle> vehicles = new List<Vehicle>();
}
