/*
 * Turns a hanging button into a paint colour or delete selector for BuildingPainter. Awake
 * registers each button by colour in a static dictionary, or as the single delete button. Start
 * hangs its physics and unlocks it at once, unless it is an in-app colour not yet bought; in that
 * case it waits for the colour-unlocked event. Touching a locked button opens the purchase dialog,
 * while touching an unlocked one knocks it, turns on the painter and switches the painter's mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class ColorButton : MonoBehaviour 
{
	public static event Action<ColorButton> OnAnySelected;
	
	public PaintingColor paintingColor;
	private UnityInputDetectorBehaviour inputDetector;
	private static Dictionary<PaintingColor, ColorButton> instances;
	private bool highlighted = false;
	
	[SerializeField] 
	private bool isDelete = false;
	
	[SerializeField]
	private AudioSource HangInSound;
	
	private bool isIAPColor = false;
	private bool isUnlocked = false;
	
	private static ColorButton deleteButton;
	
	private ButtonWindForce physics;
	
	void Awake ()
	{
		isIAPColor = IAPCityConnector.GetInstance().CheckColorIsIAP(paintingColor);
		
		if(instances == null)
			instances = new Dictionary<PaintingColor, ColorButton>();
		
		
		if(isDelete) 
		{
			deleteButton = this;
		} 
		else 
		{
			// A later button with the same colour replaces the earlier one in the dictionary.
			instances[paintingColor] = this;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		physics = GetComponent<ButtonWindForce>();
		physics.Hangup();
		
		
		inputDetector = GetComponent<UnityInputDetectorBehaviour>();
		inputDetector.OnTouch += OnTouch;
	
		
		if(!isIAPColor) 
		{
			OnUnlock(paintingColor);
		} 
		else if(IAPCityConnector.GetInstance().CheckColorUnlocked(paintingColor)) 
		{
			OnUnlock(paintingColor);
		} 
		else 
		{
			IAPCityConnector.GetInstance().OnColorUnlocked += OnUnlock;
		}
	}
	
	public void SwayUntilClicked() 
	{
		physics.StartInifiteSway();
	}
	
	public static ColorButton GetForColor(PaintingColor color) 
	{
		// This uses the dictionary indexer, so asking for a colour with no registered button
		// throws.
		return instances[color];
	}
	
	public static ColorButton GetDelete() 
	{
		return deleteButton;
	}
	
	public void Show() 
	{
		// Locked in-app colours stay hung up when purchases are disabled.
		if(isIAPColor && !isUnlocked && !CsCityConnector.GetInstance().GetInAppPurchaseEnabled()) 
			return;
		
		physics.Release();
		
		HangInSound.PlayDelayed(1.0f);
	}
	
	public void ToggleHighlight(bool on) 
	{
		if(on==highlighted) 
			return;
		
		if(on) 
		{
			// Punches the scale once a second, starting after one second, until the highlight is
			// turned off.
			InvokeRepeating("Punch", 1, 1);
		} 
		else 
		{
			CancelInvoke();
		}
		
		highlighted = on;
	}
	
	private void Punch() 
	{
		LeanTweenParams msg = new LeanTweenParams();
		msg.easeType = LeanTweenType.punch;
		
		LeanTween.scale(gameObject, Vector3.one, 0.7f, msg.ToHash());
	}
	
	private void OnTouch(UnityInputDetectorTouch touch) 
	{
		if(IAPCityConnector.GetInstance().IsScreenCovered()) 
			return;
		
		if(CombinationPanel.GetInstance().IsOpen())
			return;
		
		if(!isUnlocked) 
		{
			IAPCityConnector.GetInstance().ShowDialogForColor(paintingColor);
			return;
		}
			
		physics.StopInfiniteSway();
		physics.Hit();
		
		BuildingPainter.GetInstance().Toggle(true);
		
		// OnAnySelected is raised only when the painter's mode actually changes, not when the
		// current choice is touched again.
		if(BuildingPainter.GetInstance().GetColor() != paintingColor && !isDelete) 
		{
			BuildingPainter.GetInstance().SetToColor(paintingColor);
			
			if(OnAnySelected!=null) 
				OnAnySelected(this);
		} 
		else if(isDelete && !BuildingPainter.GetInstance().IsSetToDelete()) 
		{
			BuildingPainter.GetInstance().SetToDelete();
			
			if(OnAnySelected!=null) 
				OnAnySelected(this);
		}
	}
	
	void OnUnlock(PaintingColor color) 
	{
		// The event fires for every colour, so each button ignores colours other than its own.
		if(color == paintingColor) 
		{
			isUnlocked = true;
			
			GetComponent<ButtonSelectEffect>().Unlock();
		}
	}
	
	void OnDestroy() 
	{
		IAPCityConnector.GetInstance().OnColorUnlocked -= OnUnlock;
		
		// Only the registered button clears its colour; the delete button and replaced ones are not in it.
		if(instances.ContainsKey(paintingColor) && instances[paintingColor] == this)
			instances.Remove(paintingColor);
	}
}
