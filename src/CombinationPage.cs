/*
 * Lays out a page of up to twelve combination cards in a three-column grid by cloning one card
 * from the scene, then fills the cards from a list of match data. The cards are created only once,
 * guarded by a serialized started flag. SetData called before Start only stores the list, and
 * Start fills the cards from it. GetHeight scales the full page height by the fraction of the four
 * rows that hold active cards, and the swipe container uses that to size its scroll area.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombinationPage : MonoBehaviour {

	public const int CardsPerPage = 12;
	private const int CardsPerRow = 3;
		
	[SerializeField]
	private CombinationCard firstCard;

	/// <summary>
	/// This flag is serialized, so a copy of a page made after its Start ran inherits true and
	/// keeps the cloned card list instead of building a second grid.
	/// </summary>
	[SerializeField, HideInInspector]
	private bool started;

	[SerializeField]
	private float height;

	[SerializeField]
	private List<CombinationCard> cards;

	[SerializeField]
	private GameObject swipeContainer;

	private List<MatchSolver.MatchData> matches;
	private int activeCards;
	
	void Start () {
		if (!started) {
			started = true;
			CreateCards();
			UpdateCards();
		}
	}

	public float GetFullHeight () {
		return height;
	}

	public float GetHeight () {
		// Example: 7 active cards fill ceil(7/3) = 3 of 4 rows, which gives three quarters of the
		// full height.
		int shownRows = Mathf.CeilToInt((float)activeCards / (float)CardsPerRow);
		int totalRows = 4;
		return ((float)shownRows / (float)totalRows) * height;
	}

	public void SetData (List<MatchSolver.MatchData> _matches) {
		matches = new List<MatchSolver.MatchData>(_matches);

		UpdateCards();
	}

	private void CreateCards () {
		BoxCollider boxCollider = swipeContainer.GetComponent<BoxCollider>();
		const float CardsPerColumn = 4f;
		float cardWidth = boxCollider.extents.x * 2f / CardsPerRow;
		float cardHeight = boxCollider.extents.y * 2f / CardsPerColumn;

		Vector3 startForeAdjust = Vector3.zero;
		startForeAdjust.x = -boxCollider.extents.x;
		// Together with the half-card offset below, this places the first card's centre half a
		// card width in from the collider's left edge and half a card height down from its top
		// edge.
		startForeAdjust.y = +boxCollider.extents.y - cardHeight;

		firstCard.transform.localPosition = (new Vector3(cardWidth / 2f, cardHeight / 2f, firstCard.transform.localPosition.z)) + startForeAdjust;
		cards = new List<CombinationCard>();
		cards.Add(firstCard);

		// With 12 cards per page and 3 per row, this gives 4 rows.
		int rows = Mathf.CeilToInt((float)CombinationPage.CardsPerPage / CombinationPage.CardsPerRow);

		for (int y = 0; y < rows; y++) {
			for (int x = 0; x < CombinationPage.CardsPerRow; x++) {
				// Cell (0,0) is the scene card itself, which is already in the list.
				if (x == 0 && y == 0) {
					continue;
				}

				GameObject clone = Instantiate(firstCard.gameObject) as GameObject;
				clone.name = firstCard.name + x + "-" + y;
				CombinationCard card = clone.GetComponent<CombinationCard>();
				card.transform.parent = firstCard.transform.parent;
				// Each clone sits one card width further right per column and one card height
				// further down per row from the first card.
				card.transform.localPosition = firstCard.transform.localPosition + new Vector3(x*cardWidth, -y*cardHeight, 0);

				cards.Add(card);
			}
		}

	}

	private void UpdateCards () {
		if (!started) return;
		if (matches == null) return;

		// More than twelve entries are rejected with an error, and the cards keep their previous
		// data.
		if (matches.Count > CardsPerPage) {
			Debug.LogError("CombinationPage.UpdateCards: Amount of data larger than amount of cards: " + matches.Count + " > " + CardsPerPage);
			return;
		}

		activeCards = 0;
		for (int i = 0; i < cards.Count; i++) {
			if (i < matches.Count) {
				cards[i].SetMatchData(matches[i]);
				activeCards++;
			} else {
				// Cards beyond the data are given null.
				cards[i].SetMatchData(null); 
			}
		}
	}

	public void ToggleInteractive (bool on) {
		for (int i = 0; i < cards.Count; i++) {
			cards[i].ToggleInteractive(on);
		}
	}

	public CombinationCard SelectFirstCard () {
		CombinationCard card = cards[0];
		card.Select();
		return card;
	}
}
