/*
 * Keeps a splash character hidden at scale zero, posed at the start of its animation, until
 * PlayAnimation shows it and plays a clip; the climbAndJump clip also starts the star animation,
 * whose object HideTheStar destroys.
 */
using UnityEngine;

public class HippoForSplash : MonoBehaviour
{
    public Animation hippoAnimation;
    [SerializeField]
    private Animation StarAnimation;

    void Awake()
    {
        transform.localScale = Vector3.zero;
        AnimationHelper.SetToPercentage(hippoAnimation, 0);
    }
    void Start()
    {        
    }

    public void PlayAnimation(string name)
    {
        transform.localScale = Vector3.one;
        hippoAnimation.Stop();
        
        if (name == "climbAndJump"){            
            StarAnimation.Play();            
        }
        hippoAnimation.Play(name);
    }

    public void HideTheStar()
    {
        if (StarAnimation != null)
            Destroy(StarAnimation.gameObject);
    }

	void Update () {	
	}
}
