/*
 * One page of savegame cards, using a fixed pool of card slots that Add fills in order. Pages form
 * a chain through nextPage. Deleting a card slides the later cards back one slot and pulls the
 * first card of the next page onto this page, which in turn collapses that page. When no further
 * page has cards, this page just loses a used slot, and OnPageEmpty fires when its count reaches
 * zero. Card clicks and deletions are passed on as savegame ids.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SavegamePage : MonoBehaviour {

	public event Action<SavegamePage> OnPageEmpty;
	public event Action<int> OnSavegameSelected;
	public event Action<int> OnSavegameDeleted;

	/// <summary>
	/// The number of slots filled from the front of cards; CanAdd compares it with the slot count.
	/// </summary>
	private int usedCards;
	[SerializeField] private float width = 1f;
	[SerializeField] private List<SavegameCard> cards;
	[SerializeField] private SavegameDeleteParticles particles;
	[SerializeField] private Transform content;

	[SerializeField] private Camera camera;

	public SavegamePage nextPage;
	private bool loaded;
	private bool inDeleteMode;

	public float contentToPageOffset = .1f;

	private Vector3 screenCenter;
	private float normalWidth;

	private float maxOffset;

	private void Awake() {

	}

	private void Start() {
		screenCenter = camera.ViewportToWorldPoint(Vector3.one * .5f);
		normalWidth = camera.WorldToScreenPoint(camera.transform.position + Vector3.one * width).x - Screen.width / 2f;
		Vector3 max = camera.ViewportToWorldPoint(Vector3.one);
		// Half the visible world width plus half a page: with the camera at x 0, the right edge at
		// x 5 and width 1, it is 5.5.
		maxOffset = max.x - camera.transform.position.x + width / 2f;
	}

	private void Update() {
		// Shifts the content by the page's distance from screen centre. With width 1, maxOffset
		// 5.5 and the page one unit right of centre, the content x becomes 5.5 - 1 = 4.5; at
		// centre it is 0.
		float distX = transform.position.x - screenCenter.x;
		float offsetInPages = distX / width;
		float contentOffset = maxOffset * offsetInPages;
		Vector3 pos = content.transform.localPosition;
		pos.x = contentOffset - distX;
		content.transform.localPosition = pos;
	}

	public bool CanAdd() {
		return usedCards < cards.Count;
	}

	/**
	 * Screenshot card with savegame ID 'id'
	 */
	public void Add(int id) {
		// Call only while CanAdd is true; otherwise the list indexer throws
		// ArgumentOutOfRangeException.
		SavegameCard card = cards[usedCards];

		card.Show(id);
		card.OnClick += OnCardClick;
		card.OnDelete += OnCardDelete;
		
		usedCards++;
	}

	private void OnCardClick(SavegameCard card) {
		if(OnSavegameSelected != null) {
			OnSavegameSelected(card.GetSavegameID());
		}
	}

	private void OnCardDelete(SavegameCard card) {
		// The burst plays at the card's spot before the collapse moves the others in.
		particles.ShowAt(card);
		if(OnSavegameDeleted != null) {
			OnSavegameDeleted(card.GetSavegameID());
		}
		CollapseForCardRemoval(card, true);
	}

	public float GetWidth() {
		return width;
	}

	public void Clear() {
		for(int i = 0; i < cards.Count; i++) {
			cards[i].Hide();
		}
	}

	private void OnDrawGizmos() {
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.red;
		Gizmos.DrawLine(new Vector3(-width * .5f, 0f, 0f), new Vector3(width * .5f, 0f, 0f));
	}

	private void CollapseForCardRemoval(SavegameCard removedCard, bool loadAddedCard) {
		// Each later card moves to its predecessor's position, so pos ends at the last card's old
		// spot, which then receives the incoming card. For cards at x 0, 1 and 2 with the first
		// removed, they move 1→0 and 2→1, and the newcomer goes to 2. removedCard leaves the list
		// last so IndexOf works during the walk.
		SavegameCard card = removedCard;
		int i = cards.IndexOf(card) + 1;
		Vector3 pos = card.GetLocalPosition();
		for(; i < cards.Count; i++) {
			card = cards[i];
			Vector3 prevPos = pos;
			pos = card.GetLocalPosition();
			card.Move(prevPos, this);
		}

		if(nextPage != null) {
			// Taking a card collapses the next page too, chaining through every following page.
			// The arriving card is re-parented to this page's content and takes on this page's
			// loaded and delete-mode state.
			if(nextPage.HasCards()) {
				card = nextPage.TakeOverFirstCard();
				card.OnClick += OnCardClick;
				card.OnDelete += OnCardDelete;
				card.ToggleInteractive(true);
				card.transform.parent = content;

				card.Move(pos, this);
				cards.Add(card);
				if(loaded) {
					card.LoadImage();
				}
				card.ToggleDeleteMode(inDeleteMode);
			} else {
				// An empty next page is unlinked, so later removals skip it and only shrink this
				// page.
				nextPage = null;
				EatCard();
			}
		} else {
			EatCard();
		}
		
		cards.Remove(removedCard);
	}

	private bool HasCards() {
		return usedCards > 0;
	}

	private SavegameCard TakeOverFirstCard() {
		// Detaches the card from this page's handlers and collapses this page behind it; returns
		// null when the list is empty.
		SavegameCard card = null;
		if(cards.Count > 0) {

			card = cards[0];
			card.OnClick -= OnCardClick;
			card.OnDelete -= OnCardDelete;

			CollapseForCardRemoval(card, false);
		}

		return card;
	}

	private void EatCard() {
		// OnPageEmpty fires only when the count reaches exactly zero.
		usedCards--;
		Debug.Log("Ate card " + usedCards);
		if(!HasCards()) {
			if(OnPageEmpty != null) {
				OnPageEmpty(this);
			}
		}
	}

	public void LoadImages() {
		// The loaded flag makes repeat calls do nothing, and it tells the collapse whether an
		// arriving card should load its image.
		if(!loaded) {
			loaded = true;
			for(int i = 0; i < cards.Count; i++) {
				cards[i].LoadImage();
			}
		}
	}

	public void UnloadImages() {
		if(loaded) {
			loaded = false;
			for(int i = 0; i < cards.Count; i++) {
				cards[i].UnloadImage();
			}
		}
	}

	private void OnDestroy() {

	}

	public void ToggleDeleteMode(bool on) {
		// Stored so that cards arriving later through a collapse take on the same mode.
		inDeleteMode = on;
		for(int i = 0; i < cards.Count; i++) {
			cards[i].ToggleDeleteMode(on);
		}
	}

	public void ToggleInteractive(bool on) {
		for(int i = 0; i < cards.Count; i++) {
			cards[i].ToggleInteractive(on);
		}
	}
}
