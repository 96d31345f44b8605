/// <summary>
/// Shared callback signatures and small enums: delegates for language loading, per-scene music clip
/// lookup, map cell building updates and step completion, plus seven painting colours with None,
/// and a one-value Season.
/// </summary>
public delegate void LanguageLoadCallback();

public delegate string MusicClipNameSupplier(string sceneName);

public delegate void OnBuildingSet(MapCell cell, BuildingType prevBuilding);

public delegate void OnDetermineMapBlockUpdate(MapCell cell, BuildingData data, bool markProcessed);

public delegate void OnDetermineMapSingleIDUpdate(MapCell cell, BuildingType type, int subID);

public delegate void OnDetermineMapSingleUpdate(MapCell cell, BuildingData data, bool useForButOneMatch);

public delegate void OnStepsCompleted();

public enum PaintingColor
{
	None,
	Grey,
	Green,
	Red,
	Blue,
	Orange,
	Yellow,
	Pink
}

public enum Season
{
	Summer
}
