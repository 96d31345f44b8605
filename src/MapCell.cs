/// <summary>
/// One cell of the map. Its fields come with the map model; CommonTypes' delegates name it now.
/// </summary>
public class MapCell
{
}
