/*
 * A card in a paged savegame list that shows one save's screenshot, or, for id -1, a "new save"
 * frame. The owning page drives it through Show/Hide, LoadImage/UnloadImage, Move and
 * ToggleDeleteMode. The card raises OnClick when it is tapped, and OnDelete when its delete button
 * is tapped, after which it destroys itself. Screenshots load through a coroutine and fade in with
 * a LeanTween value tween. A static list of moving cards blocks every delete until all move tweens
 * have finished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NSObbeTorIAP;

public class SavegameCard : MonoBehaviour {

	/// <summary>
	/// Unloaded becomes Loading when a request starts, and Loading becomes Loaded when the texture
	/// arrives. UnloadImage resets it to Unloaded, so a screenshot that arrives after an unload is
	/// ignored.
	/// </summary>
	enum LoadState {
		Unloaded,
		Loading,
		Loaded
	}
	private LoadState loadState;
	public bool debug;

	public event Action<SavegameCard> OnClick;
	public event Action<SavegameCard> OnDelete;

	[SerializeField] private SavegamePage page;
	private int savegameID;
	private IAPPagedSwipeContainerItem containerItem;
	private bool visible;
	private bool started;
	[SerializeField] private Renderer screenshotRenderer;
	[SerializeField] private tk2dAnimatedSprite frame;
	[SerializeField] private SavegameCardDeleteButton deleteButton;
	[SerializeField] private tk2dSprite loadingIndicator;

	private bool inDeleteMode;
	private Texture defaultTexture;

	private WiggleEffect wiggleEffect;
	private float shotAlpha;

	public Color deleteModeScreenshotTint;
	/// <summary>
	/// Only the RGB part is used as the tint; UpdateColor always replaces its alpha with shotAlpha.
	/// </summary>
	private Color shotBaseColor = new Color(1f, 1f, 1f, 0f);

	/// <summary>
	/// -1 means no tween is stored. moveTweenId being -1 is what allows taps and deletes, and it
	/// makes a second Move get refused.
	/// </summary>
	private int fadeTweenId = -1;
	private int colorTweenId = -1;
	private int moveTweenId = -1;

	private bool interactive = true;

	/// <summary>
	/// Shared by all cards. A card stays in this list from Move until OnMoveComplete or its
	/// destruction, and while the list is non-empty no card accepts a delete tap.
	/// </summary>
	private static List<SavegameCard> movingCards;

	private void Awake() {
		if(movingCards == null) {
			movingCards = new List<SavegameCard>();
		}
	}

	/// <summary>
	/// Show or Hide calls made before Start only stored visible and savegameID; Start replays them
	/// here, because containerItem exists only from this point on.
	/// </summary>
	private void Start() {
		containerItem = GetComponent<IAPPagedSwipeContainerItem>();
		started = true;
		if(visible) {
			Show(savegameID);
		} else {
			Hide ();
		}
		deleteButton.Toggle(inDeleteMode);
		wiggleEffect = GetComponent<WiggleEffect>();
		Material shotMaterial = screenshotRenderer.material;
	}

	/**
	 * pass -1 for new save screenshot
	 */
	public void Show(int id) {
		// The id and visibility are stored before the started check so that Start can replay this
		// call later.
		savegameID = id;
		visible = true;
		if(!started) {
			return;
		}
		transform.localScale = Vector3.one;
		savegameID = id;
		containerItem.OnClick += OnItemClick;
		deleteButton.OnClick += OnDeleteButton;
		// Kept so that UnloadImage can put the placeholder texture back.
		defaultTexture = screenshotRenderer.material.mainTexture;
		SetupGraphic();
	}

	private void SetupGraphic() {
		// Id -1 is the new-save card: it shows frame 1 and no loading indicator. Any other id
		// shows frame 0 with the indicator.
		bool isNew = savegameID == -1;
		loadingIndicator.renderer.enabled = !isNew;
		// Play, then SetFrame, then Stop pins the animated sprite on a single frame.
		frame.Play();
		frame.SetFrame(isNew ? 1 : 0);
		frame.Stop();
		UpdateColor();
	}

	private void UpdateColor() {
		Color color = shotBaseColor;
		color.a = shotAlpha;
		// Before an image loads, shotAlpha is 0, so the screenshot stays fully transparent
		// whatever the tint is.
		screenshotRenderer.sharedMaterial.color = color;
	}
	
	public void Hide() {
		visible = false;
		if(!started) {
			return;
		}
		// Hiding scales the card to zero instead of deactivating it, and detaches the tap handlers
		// so a hidden card ignores input.
		transform.localScale = Vector3.zero;
		containerItem.OnClick -= OnItemClick;
		deleteButton.OnClick -= OnDeleteButton;
	}

	/**
	 * tapped the little delete button
	 */
	private void OnDeleteButton(SavegameCardDeleteButton obj) {
		// A delete is refused while interactive is off, while any card is moving, or while this
		// card is moving, so the page never collapses around cards that are still in flight.
		if(!interactive) {
			return;
		}

		if(movingCards.Count > 0) {
			return;
		}

		if(moveTweenId != -1) {
			return;
		}

		// OnDelete fires before Destroy, so the page can still read this card's id and position
		// and collapse the others. OnDestroy later drops the card from movingCards.
		if(OnDelete != null) {
			OnDelete(this);
		}
		containerItem.OnClick -= OnItemClick;
		deleteButton.OnClick -= OnDeleteButton;

		Destroy(gameObject);
	}

	/**
	 * tapped the card
	 */
	private void OnItemClick(IAPPagedSwipeContainerItem item) {
		if(!interactive) {
			return;
		}

		// Taps in delete mode or during a move do nothing; otherwise a punch scale plays and
		// OnClick fires.
		if(!inDeleteMode && moveTweenId == -1) {
			LeanTweenParams p = new LeanTweenParams();
			p.easeType = LeanTweenType.punch;
			LeanTween.scale(gameObject, Vector3.one * .25f, .7f, p.ToHash());
			if(OnClick != null) {
				OnClick(this);
			}
		}
	}
	
	public void LoadImage() {
		// Loads only a visible, unloaded card with a real id, so the new-save card never loads. A
		// second call while Loading does nothing.
		if(visible) {
			if(loadState == LoadState.Unloaded) {
				if(savegameID != -1) {
					loadState = LoadState.Loading;
					StartCoroutine(SavegameManager.LoadScreenshot(savegameID, OnImageLoaded));
				}
			}
		}
	}

	public void UnloadImage() {
		// Resetting the state first makes a late screenshot get dropped, and cancelling the fade
		// stops it from raising the alpha again.
		loadState = LoadState.Unloaded;
		LeanTween.cancel(gameObject, fadeTweenId);
		screenshotRenderer.sharedMaterial.mainTexture = defaultTexture;
		shotAlpha = 0f;
		UpdateColor();
	}

	private void OnImageLoaded(Texture2D screenshot) {
		// A null screenshot leaves the card in Loading, so LoadImage will not retry until
		// UnloadImage resets it.
		if(screenshot != null) {
			if(loadState == LoadState.Loading) {
				screenshotRenderer.sharedMaterial.mainTexture = screenshot;
				loadState = LoadState.Loaded;

				LeanTween.cancel(gameObject, fadeTweenId);
				LeanTweenParams p = new LeanTweenParams();
				p.easeType = LeanTweenType.easeOutSine;
				// Fades the alpha from 0 to 1 over 0.7 s through FadeUpdate.
				fadeTweenId = LeanTween.value(gameObject, FadeUpdate, 0f, 1f, .7f, p.ToHash());
			}
		}
	}

	private void FadeUpdate(float val) {
		shotAlpha = val;
		UpdateColor();
	}

	public int GetSavegameID() {
		return savegameID;
	}

	public Vector3 GetLocalPosition() {
		return transform.localPosition;
	}
	
	public void Move(Vector3 localPosition, SavegamePage newPage) {
		// The new owning page is recorded even if the move is then refused. The tween starts after
		// a 1 s delay and lasts 0.25 s; LeanTween calls OnMoveComplete by name on this GameObject
		// when it ends.
		page = newPage;

		if(moveTweenId != -1) {
			Debug.LogError("SavegameCard.Move: There is already a move tween running!");
			return;
		}

		movingCards.Add(this);

		LeanTweenParams p = new LeanTweenParams();
		p.easeType = LeanTweenType.easeOutSine;
		p.delay = 1f;
		p.onComplete = "OnMoveComplete";
		p.onCompleteTarget = gameObject;
		moveTweenId = LeanTween.moveLocal(gameObject, localPosition, .25f, p.ToHash());
	}

	private void OnMoveComplete() {
		moveTweenId = -1;

		movingCards.Remove(this);
	}

	public void ToggleDeleteMode(bool on) {
		if(inDeleteMode != on) {
			// The new-save card never enters delete mode. For any other card, the button, the
			// wiggle and the tint switch together, and only when the mode actually changes.
			if(savegameID == -1) {
				return;
			}
			inDeleteMode = on;
			deleteButton.Toggle(on);
			ToggleWiggle(on);
			ToggleBaseColor();
		}
	}

	private void ToggleBaseColor() {
		LeanTween.cancel(gameObject, colorTweenId);
		LeanTweenParams p = new LeanTweenParams();
		p.easeType = LeanTweenType.easeOutSine;
		colorTweenId = LeanTween.value(gameObject, ColorUpdate, 0f, 1f, .7f, p.ToHash());
	}

	private void ColorUpdate(float val) {
		// inDeleteMode already holds the new state, so the lerp runs from the old tint to the new
		// one: entering delete mode goes from white to deleteModeScreenshotTint, and at val 0.5
		// the colour is halfway.
		Color c0 = inDeleteMode ? Color.white : deleteModeScreenshotTint;
		Color c1 = inDeleteMode ? deleteModeScreenshotTint : Color.white;
		shotBaseColor = Color.Lerp(c0, c1, val);
		UpdateColor();
	}

	private void ToggleWiggle(bool on) {
		wiggleEffect.Toggle(on);
	}

	
	private void OnDestroy() {
		// Covers cards destroyed mid-move, so a dead card does not keep blocking deletes.
		movingCards.Remove(this);
	}
	
	public void ToggleInteractive(bool on) {
		interactive = on;
	}
}
