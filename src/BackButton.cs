/*
 * Provides a quit control that stays invisible until Show fades it in. After that, a touch on it
 * or the Escape key calls Quit on the CityBuilderGame instance. Both input paths are ignored while
 * the main screen overlay covers the screen or the combination panel is open.
 */
using UnityEngine;

[RequireComponent(typeof(UnityInputDetectorBehaviour))]
[RequireComponent(typeof(Collider))]
public class BackButton : MonoBehaviour
{
	private UnityInputDetectorBehaviour inputDetector;
	private static BackButton instance;
	
	[SerializeField]
	private tk2dSprite sprite;
	
	private bool on = false;
	
	public static BackButton GetInstance() 
	{
	    return instance;
	}
	
	void Awake() 
	{
		instance = this;
	}
	
	void Start() 
	{
		inputDetector = GetComponent<UnityInputDetectorBehaviour>();
		inputDetector.OnTouch += OnTouch;
		
		sprite.color = new Color(1, 1, 1, 0);
	}
	
	public void Show()
	{
		// Set before the fade starts, so a touch quits even while the sprite is still fading in.
		on = true;
		
		LeanTweenParams msg = new LeanTweenParams();
		msg.onUpdate = "ColorUpdate";
		msg.onUpdateTarget = gameObject;
		msg.easeType = LeanTweenType.easeOutCubic;
		
		// Starts from the current alpha, so a second call fades on from wherever the sprite is.
		LeanTween.value(gameObject, ColorUpdate, sprite.color.a, 1, 1.0f, msg.ToHash());
	}
	
	private void ColorUpdate(float val) 
	{
		sprite.color = new Color(1, 1, 1, val);
	}
	
	private void OnTouch(UnityInputDetectorTouch touch) 
	{
		if(CsMainScreenOverlay.IsScreenCovering())
			return;
		
		if(CombinationPanel.GetInstance().IsOpen())
			return;
		
		if(on)
			Quit();
	}
	
	void Quit()
	{
		CityBuilderGame game = CityBuilderGame.GetInstance();
		if(game != null)
			game.Quit();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(CsMainScreenOverlay.IsScreenCovering())
			return;
		
		if(CombinationPanel.GetInstance().IsOpen())
			return;
		
		if(Input.GetKeyDown(KeyCode.Escape) && UnityInputDetectorBehaviour.IsHandlingInput())
			Quit();
	}
}
