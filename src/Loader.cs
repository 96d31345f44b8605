using System.Collections;
using UnityEngine;

/// <summary>
/// Loads scenes behind a loading screen, and is kept across scene loads: the in-animation covers
/// the screen, the scene loads, and once externalLoadCompleteCheck reports it ready the
/// out-animation uncovers it. The launch counts as a load into the first scene, so the screen
/// uncovers the first scene too.
/// </summary>
public class Loader : MonoBehaviour
{
    public delegate void LoaderHandler(Loader loader);
    public delegate bool LoadCompleteCheck();

    /// <summary>
    /// Raised when the scene load starts, after the in-animation.
    /// </summary>
    public static event LoaderHandler OnLoadScene;

    /// <summary>
    /// Raised when the out-animation has ended and the new scene shows.
    /// </summary>
    public static event LoaderHandler OnLoadAnimationOutComplete;

    /// <summary>
    /// Polled once a frame after a load; the load is complete when it returns true.
    /// </summary>
    public static LoadCompleteCheck externalLoadCompleteCheck;

    [SerializeField] private AnimationClip loadInClip;
    [SerializeField] private AnimationClip loadOutClip;

    private static Loader instance;
    private bool loading;

    // Set up here, not in Awake: a subclass declares its own Awake.
    private void OnEnable()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        StartCoroutine(FinishLoad());
    }

    /// <summary>
    /// A call while a load runs is ignored.
    /// </summary>
    public static void LoadScene(string sceneName)
    {
        if (!instance.loading)
        {
            instance.StartCoroutine(instance.Load(sceneName));
        }
    }

    private IEnumerator Load(string sceneName)
    {
        loading = true;
        Debug.Log("Loader: loading scene " + sceneName);
        animation.Play(loadInClip.name);
        yield return new WaitForSeconds(loadInClip.length);

        if (OnLoadScene != null)
        {
            OnLoadScene(this);
        }
        yield return Application.LoadLevelAsync(sceneName);
        yield return StartCoroutine(FinishLoad());
    }

    private IEnumerator FinishLoad()
    {
        loading = true;
        while (externalLoadCompleteCheck != null && !externalLoadCompleteCheck())
        {
            yield return null;
        }

        animation.Play(loadOutClip.name);
        yield return new WaitForSeconds(loadOutClip.length);
        loading = false;

        if (OnLoadAnimationOutComplete != null)
        {
            OnLoadAnimationOutComplete(this);
        }
    }
}
