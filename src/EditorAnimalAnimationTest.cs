/*
 * In the editor, on the first frame, plays testAnimation on every animal animator when no
 * CityBuilderGame exists, then removes itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorAnimalAnimationTest : MonoBehaviour {

	private bool execute = true;
	
	public GameAnimalAnimator.AnimationType testAnimation;
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(Application.isEditor && execute)
		{
			execute = false;
			if(UnityObjectHelper.FindObjectByType<CityBuilderGame>() == null)
			{
				List<GameAnimalAnimator> animators = UnityObjectHelper.FindObjectsByTypeAsList<GameAnimalAnimator>();
				int x = 0;
				foreach(GameAnimalAnimator animator in animators)
				{
					animator.Play(testAnimation);
					// Lines the animators up one unit apart along x, starting from the origin.
					animator.transform.position = new Vector3(x * 1f, 0, 0);
					x++;
				}
			}
			Destroy(this);
		}
	}
}
