/// <summary>
/// Numbers the version file parameters 0 to 5, with explicit values so each index stays fixed if
/// members are reordered.
/// </summary>
public enum VersionFileParams
{
    VersionFileVersion = 0,
    SVNVersion = 1,
    UnityVersion = 2,
    BundleVersion = 3,
    Platform = 4,
    IAPEnabled = 5
}
