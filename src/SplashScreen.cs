/*
 * Runs the title screen. Awake sets up the overlay and purchase systems and, when a city loader
 * exists, blocks input until the loader's out animation ends. Start chooses the splash animation
 * for a first launch or a return from the game, hooks its events, and applies frame rate, touch
 * and audio settings. The play handler is detached when used and reattached when the animation
 * pans back down, so one click acts once per visit. Escape quits unless input is off or the
 * overlay covers the screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    /// <summary>
    /// Static, so it survives scene reloads; after the first Start, returning to this screen shows
    /// the title at once instead.
    /// </summary>
    private static bool firstTime = true;

    [SerializeField]
    private SplashAnimation splashAnimation;

    private void Awake()
    {
        CsMainScreenOverlay.Initialize(CsCityConnector.GetInstance());
        ObbeTorIAP.Initialize(IAPCityConnector.GetInstance());

        if (CityBuilderLoader.GetInstance() != null)
        {
            // Input stays off while the loader's out animation plays, and
            // OnLoadAnimationOutComplete turns it back on.
            UnityInputDetectorBehaviour.ToggleInputHandling(false);
            // A static event, so OnDestroy removes this handler.
            Loader.OnLoadAnimationOutComplete += OnLoadAnimationOutComplete;
        }
    }

    private void OnLoadAnimationOutComplete(Loader loader)
    {
        UnityInputDetectorBehaviour.ToggleInputHandling(true);
    }

    private void Start()
    {
        splashAnimation.TryPlay(firstTime ? SplashAnimation.PlayOccasion.AppLaunch : SplashAnimation.PlayOccasion.BackFromGame);
        splashAnimation.OnPlayButtonClicked += OnPlayButtonClicked;
        splashAnimation.OnPannedDown += OnBackToSplash;

        if (Application.isEditor)
        {
            Application.runInBackground = false;
        }
        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;
        CitySoundSettings.ApplyVolumeSettings();
        MusicManager.StartMusicFor("intro");
        firstTime = false;
    }

    private void OnPlayButtonClicked()
    {
        if (!CsMainScreenOverlay.IsScreenCovering())
        {
            splashAnimation.OnPlayButtonClicked -= OnPlayButtonClicked;
            CancelInvoke();
            if (!DiskData.GetGameEnteredBefore())
            {
                List<int> allSavegames = SavegameManager.GetAllSavegames();
                // On the first entry the first listed savegame is used, or -1 when the list is
                // empty.
                SavegameManager.SetCurrentSavegame(allSavegames.Count == 0 ? -1 : allSavegames[0]);
                CityBuilderLoader.LoadGame();
                DiskData.SetGameEnteredBefore(was: true);
            }
            else
            {
                splashAnimation.TryPlay(SplashAnimation.PlayOccasion.ToSaves);
            }
        }
    }

    private void OnBackToSplash()
    {
        splashAnimation.OnPlayButtonClicked += OnPlayButtonClicked;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && UnityInputDetectorBehaviour.IsHandlingInput() && !CsMainScreenOverlay.IsScreenCovering())
        {
            Application.Quit();
        }
    }

    private void OnDestroy()
    {
        splashAnimation.OnPlayButtonClicked -= OnPlayButtonClicked;
        splashAnimation.OnPannedDown -= OnBackToSplash;
        Loader.OnLoadAnimationOutComplete -= OnLoadAnimationOutComplete;
    }
}
