/*
 * Gives each button a locked look until Unlock is called, and a selectable look after that.
 * Touching one button scales it up with an elastic bounce and returns every other registered
 * button to normal. All instances share one static list, kept from Awake to OnDestroy. Unlock may
 * run before Start; in that case it only records the flag, and Start finishes the work.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonSelectEffect : MonoBehaviour 
{
	private static List<ButtonSelectEffect> instances;
	
	[SerializeField]
	private tk2dSprite[] lockedGraphics;
	
	[SerializeField]
	private tk2dSprite graphic;
	
	[SerializeField]
	private tk2dSprite selectedGraphic;
	
	
	private bool selected = false;
	public Color selectedColor;
	
	[SerializeField]
	private AudioSource selectedSound;
	
	[SerializeField]
	private Color lockedIconColor;
	
	[SerializeField]
	private tk2dSprite iconSprite;
	
	private bool unlocked = false;
	private bool started = false;
	
	// Use this for initialization
	void Awake ()
	{
		if(instances==null)
			instances = new List<ButtonSelectEffect>();
		
		instances.Add(this);
	}
	
	void Start() 
	{
		started = true;
		
		if(unlocked) 
			Unlock();
		else 
		{
			selectedGraphic.renderer.enabled = false;
			graphic.renderer.enabled = false;
			iconSprite.color = lockedIconColor;
		}
	}
	
	public void Unlock()
	{
		unlocked = true;
		
		if(!started) 
			return;
		
		foreach(tk2dSprite sprite in lockedGraphics)
			sprite.renderer.enabled = false;
		
		selectedGraphic.renderer.enabled = false;
		graphic.renderer.enabled = true;
		
		iconSprite.color = Color.white;
		
		UnityInputDetectorBehaviour inputDetector = GetComponent<UnityInputDetectorBehaviour>();
		// Touches are only subscribed here, so a locked button never reacts to being touched.
		inputDetector.OnTouch += OnTouch;
	}
	
	private void OnTouch(UnityInputDetectorTouch touch) 
	{
		if(IAPCityConnector.GetInstance().IsScreenCovered()) 
			return;
	
		if(CombinationPanel.GetInstance().IsOpen())
			return;
			
		
		// Deselects the others first, so touching one button clears the selection on any other.
		foreach(ButtonSelectEffect entry in instances) 
		{
			if(entry!=this) 
				entry.ReturnToNormal();
		}
		
		ShowAsSelected();
	}
	
	public void ReturnToNormal()
	{
		if(!selected)
			return;
		
		
		LeanTweenParams msg = new LeanTweenParams();
		msg.easeType = LeanTweenType.linear;
	
		// Cancelling stops a running grow tween on this object, so the two scale tweens do not
		// fight.
		LeanTween.cancel(gameObject);
		LeanTween.scale(gameObject, Vector3.one, 0.5f, msg.ToHash());
		
		if(selectedGraphic != null) 
		{
			selectedGraphic.renderer.enabled = false;
			graphic.renderer.enabled = true;
		}
		
		selected = false;
	}
	
	public void ShowAsSelected() 
	{
		selected = true;
		
		if(selectedGraphic != null) 
		{
			selectedGraphic.renderer.enabled = true;
			graphic.renderer.enabled = false;
		}
		
		
		LeanTweenParams msg = new LeanTweenParams();
		msg.easeType = LeanTweenType.easeOutElastic;
		// Selected buttons settle at about 1.2 times their normal size over one second.
		float amount = 1.199f;
		
		LeanTween.cancel(gameObject);
		LeanTween.scale(gameObject, Vector3.one * amount, 1, msg.ToHash());
		
		selectedSound.Play();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnDestroy() 
	{
		instances.Remove(this);
	}
}
