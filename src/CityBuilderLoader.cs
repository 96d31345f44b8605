/*
 * Loads the intro, game and parents scenes through the base Loader, and fades a background
 * material's alpha when animation events fire. Awake stores the instance, hides the background and
 * registers a completion check for Loader to call. LoadGame records when the game scene starts
 * loading, so the check can log the total load time once the game is initialized.
 */
using UnityEngine;

public class CityBuilderLoader : Loader
{
    [SerializeField] private Material backgroundMaterial;

    private static CityBuilderLoader instance;

    private static float gameLoadStartTime;


    private void Awake()
    {
        instance = this;

        // Starts the background fully transparent so that FadeInBG can tween it from 0 to 1.
        this.backgroundMaterial.SetFloat("_Alpha", 0f);

        Loader.externalLoadCompleteCheck = CityBuilderLoadCompleteCheck;
    }

    public static CityBuilderLoader GetInstance()
    {
        return instance;
    }

    public static void LoadIntro()
    {
        Loader.LoadScene("intro");
    }

    public static void LoadGame()
    {
        Loader.OnLoadScene += OnLoadGameScene;

        Loader.LoadScene("game");
    }

    private static void OnLoadGameScene(Loader loader)
    {
        gameLoadStartTime = Time.realtimeSinceStartup;
    }

    public static void LoadParents()
    {
        Loader.LoadScene("ParentsPage");
    }

    void FadeInBG(AnimationEvent e)
    {
        LeanTweenParams tweenParams = new LeanTweenParams();
        tweenParams.easeType = LeanTweenType.easeOutQuad;

        // The animation event's float parameter gives the tween length in seconds, and
        // OnBGColorUpdate writes each step to _Alpha.
        LeanTween.value(this.gameObject, this.OnBGColorUpdate, 0f, 1f, e.floatParameter, tweenParams.ToHash());
    }

    void FadeOutBG(AnimationEvent e)
    {
        LeanTweenParams tweenParams = new LeanTweenParams();
        tweenParams.easeType = LeanTweenType.easeInOutQuad;

        LeanTween.value(this.gameObject, this.OnBGColorUpdate, 1f, 0f, e.floatParameter, tweenParams.ToHash());
    }

    void OnBGColorUpdate(float val)
    {
        this.backgroundMaterial.SetFloat("_Alpha", val);
    }

    private static bool CityBuilderLoadCompleteCheck()
    {
        bool ready;

        // Without a game instance there is nothing to wait for, so loading counts as complete at
        // once.
        if (CityBuilderGame.GetInstance() != null)
        {
            ready = CityBuilderGame.GetInstance().IsInitialized();

            if (ready)
            {
                Debug.Log("Total load took " + (Time.realtimeSinceStartup - gameLoadStartTime) + "s");
            }
        }
        else
        {
            ready = true;
        }

        return ready;
    }
}
