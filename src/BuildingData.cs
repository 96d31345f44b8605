/// <summary>
/// What a building is made of. Its fields come with the map model; CommonTypes' delegates name it
/// now.
/// </summary>
public class BuildingData
{
}
