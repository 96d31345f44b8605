/*
 * Dims the screen with a shared material whose alpha is tweened between 0 and visibleAlpha, and
 * enables its collider while shown. Both renderer and collider are turned off again once a hide
 * tween reaches zero.
 */
using UnityEngine;

public class BlackOverlay : MonoBehaviour 
{
	private static BlackOverlay instance;
	private Material material;
	private float targetAlpha = 0;

	public float visibleAlpha = 0.7f;
	public float tweenDuration = 0.8f;

	// Use this for initialization
	void Awake ()
	{
		instance = this;
	}

	void Start() 
	{
		material = renderer.sharedMaterial;
		
		Color color = material.color;
		color.a = 0;
		material.color = color;
		
		ToggleActive(false);
	}
	
	private void ToggleActive(bool on) 
	{
		renderer.enabled = on;
		collider.enabled = on;
	}
	
	public static BlackOverlay GetInstance() 
	{
	    return instance;
	}
	
	public void Show() 
	{
		ToggleActive(true);
		TweenAlphaTo(visibleAlpha);
	}
	
	public void Hide() 
	{
		TweenAlphaTo(0);
	}
	
	private void TweenAlphaTo(float val) 
	{
		targetAlpha = val;
		
		LeanTweenParams msg = new LeanTweenParams();
		msg.easeType = LeanTweenType.easeOutCubic;
		
		float cur = material.color.a;
		
		LeanTween.value(gameObject, OnTweenUpdate, cur, targetAlpha, tweenDuration, msg.ToHash());
	}
	
	// Color
	private void OnTweenUpdate(float val) 
	{
		Color color = material.color;
		color.a = val;
		material.color = color;
		
		// Checking targetAlpha as well means a Show issued during a hide tween keeps the overlay
		// on, since the older tween's final 0 no longer matches the new target.
		if(val == targetAlpha && targetAlpha == 0)
		{
			ToggleActive(false);			
		}
	}
}
