using System.Collections.Generic;

/// <summary>
/// The animals on a cell.
/// </summary>
public partial class MapCell
{
    public List<GameAnimal> occupants = new List<GameAnimal>();
}
