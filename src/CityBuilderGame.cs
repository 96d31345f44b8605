using System;
using UnityEngine;

/// <summary>
/// The start of the game scene. It does not build the scene; it sets its parts going in order: the
/// map (MapData sets up its cells, solvers and rules and loads the current savegame when it wakes),
/// the view, the painter, the traffic, the animals, then OnInitialize. The HUD comes in once its
/// buttons have started. Quit saves the city and goes back to the title.
/// </summary>
public class CityBuilderGame : MonoBehaviour
{
    public enum QuitState
    {
        QuitStarted,
        QuitComplete
    }

    public delegate void GameQuitHandler(QuitState state);

    /// <summary>
    /// Raised once the scene is set up; IsInitialized is true from then on.
    /// </summary>
    public event Action OnInitialize;
    /// <summary>
    /// Raised as the game quits, last with QuitComplete.
    /// </summary>
    public event GameQuitHandler onGameQuit;

    [SerializeField] private CameraEventDispatcher gameCameraEvents;

    private static CityBuilderGame instance;

    private bool initialized;
    private bool quitting;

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

    private void Start()
    {
        MapView.GetInstance().Initialize();
        BuildingPainter.GetInstance().Initialize();
        CarView.GetInstance().Initialize();
        TrainView.GetInstance().Initialize();
        AnimalsView.GetInstance().Initialize();
        AnimalsView.GetInstance().ToggleAllowSpawn(true);

        initialized = true;
        if (OnInitialize != null)
        {
            OnInitialize();
        }

        // The title sets the sound up; the game scene may be the first one.
        CitySoundSettings.ApplyVolumeSettings();
        MusicManager.StartMusicFor("game");
        Invoke("ShowHUD", 0);
    }

    private void ShowHUD()
    {
        foreach (PaintingColor color in Enum.GetValues(typeof(PaintingColor)))
        {
            if (color != PaintingColor.None)
            {
                ColorButton.GetForColor(color).Show();
            }
        }
        ColorButton.GetDelete().Show();
        BackButton.GetInstance().Show();
        ScrollButton.GetInstance().Show();
        CombinationPanel.GetInstance().ShowRing();
    }

    /// <summary>
    /// Back to the title; a second call while quitting is ignored.
    /// </summary>
    public void Quit()
    {
        if (quitting)
        {
            return;
        }
        quitting = true;
        Debug.Log("Game: quit");

        if (onGameQuit != null)
        {
            onGameQuit(QuitState.QuitStarted);
        }
        // The city is saved; its screenshot is taken once the game camera has drawn.
        SavegameManager.SaveCurrentSavegame(MapData.GetInstance(), gameCameraEvents, OnSaved);
    }

    private void OnSaved()
    {
        if (onGameQuit != null)
        {
            onGameQuit(QuitState.QuitComplete);
        }
        CityBuilderLoader.LoadIntro();
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
