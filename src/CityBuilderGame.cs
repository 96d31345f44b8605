using UnityEngine;

/// <summary>
/// The start of the game scene. Here only what the loader asks of it: whether the scene is set up.
/// </summary>
public class CityBuilderGame : MonoBehaviour
{
    private static CityBuilderGame instance;

    private bool initialized;

    private void Awake()
    {
        instance = this;
    }

    public static CityBuilderGame GetInstance()
    {
        return instance;
    }

    public bool IsInitialized()
    {
        return initialized;
    }
}
