/// <summary>
/// Sample item identifiers, lowercased into store ids, and the sample's tracking sources.
/// </summary>
public enum IAPTestID
{
	Hat1,
	Hat2,
	Hat3,
	Bundle
}

public enum IAPTestTrackingSources
{
	IntroScreen,
	InGame
}
