using UnityEngine;
using System.Collections.Generic;
using NSObbeTorIAP;

/// <summary>
/// The savegame list above the title, where the pan-up goes: a new-city card, then a card per
/// savegame, on pages that swipe, with a dot per page, arrows, a delete mode and a way back down.
/// A chosen card loads its city.
/// </summary>
public class SavegameScreen : MonoBehaviour {

	[SerializeField] private SplashAnimation splashAnimation;
	[SerializeField] private IAPPagedSwipeContainer swipeContainer;
	[SerializeField] private BoxCollider contentCollider;
	[SerializeField] private SavegamePage firstPage;
	[SerializeField] private SavegameDot firstDot;
	[SerializeField] private float dotSpacing = .6f;
	[SerializeField] private SavegameNavButton prevButton;
	[SerializeField] private SavegameNavButton nextButton;
	[SerializeField] private SavegameNavButton backButton;
	[SerializeField] private SavegameDeleteButton deleteButton;

	private List<SavegamePage> pages = new List<SavegamePage>();
	private List<SavegameDot> dots = new List<SavegameDot>();
	private int currentPage;

	/// <summary>
	/// The pages are cloned before any card starts, so each clone starts from the scene's state.
	/// </summary>
	private void Awake() {
		List<int> savegames = SavegameManager.GetAllSavegames();
		if(savegames.Count == 0) {
			deleteButton.Hide();
		}
		// The new-city card comes first; it is never deleted, so the first page never empties.
		savegames.Insert(0, -1);
		AddPage(firstPage, firstDot);
		for(int i = 0; i < savegames.Count; i++) {
			if(!pages[pages.Count - 1].CanAdd()) {
				AddPage(Clone(firstPage), Clone(firstDot));
			}
			pages[pages.Count - 1].Add(savegames[i]);
		}
		UpdateLayout();

		swipeContainer.OnPageChanged += OnPageChanged;
		prevButton.OnClick += OnPrev;
		nextButton.OnClick += OnNext;
		backButton.OnClick += OnBack;
		deleteButton.OnClick += OnDeleteButton;
		splashAnimation.OnPanUpStart += OnPanUpStart;
		splashAnimation.OnPannedUp += OnPannedUp;
		ToggleInteractive(false);
	}

	private T Clone<T>(T original) where T : Component {
		T clone = (Instantiate(original.gameObject) as GameObject).GetComponent<T>();
		clone.transform.parent = original.transform.parent;
		return clone;
	}

	private void AddPage(SavegamePage page, SavegameDot dot) {
		page.nextPage = null;
		if(pages.Count > 0) {
			pages[pages.Count - 1].nextPage = page;
		}
		page.OnSavegameSelected += OnSavegameSelected;
		page.OnSavegameDeleted += OnSavegameDeleted;
		page.OnPageEmpty += OnPageEmpty;
		pages.Add(page);
		dots.Add(dot);
	}

	/// <summary>
	/// Pages side by side from the first one; the content's collider spans them all, which is what
	/// the swipe container pages through. The dots are centred under them.
	/// </summary>
	private void UpdateLayout() {
		float width = firstPage.GetWidth();
		for(int i = 0; i < pages.Count; i++) {
			pages[i].transform.localPosition = firstPage.transform.localPosition + new Vector3(width * i, 0f, 0f);
			dots[i].transform.localPosition = new Vector3((i - (pages.Count - 1) * .5f) * dotSpacing, 0f, 0f);
		}
		Vector3 size = contentCollider.size;
		size.x = width * pages.Count;
		contentCollider.size = size;
		Vector3 center = contentCollider.center;
		center.x = firstPage.transform.localPosition.x + width * (pages.Count - 1) * .5f;
		contentCollider.center = center;
	}

	private void OnPageChanged(int page) {
		currentPage = page;
		ShowPage();
	}

	/// <summary>
	/// Only the current page keeps its screenshots loaded.
	/// </summary>
	private void ShowPage() {
		for(int i = 0; i < pages.Count; i++) {
			dots[i].ToggleSelected(i == currentPage);
			if(i == currentPage) {
				pages[i].LoadImages();
			} else {
				pages[i].UnloadImages();
			}
		}
		if(currentPage > 0) {
			prevButton.Show();
		} else {
			prevButton.Hide();
		}
		if(currentPage < pages.Count - 1) {
			nextButton.Show();
		} else {
			nextButton.Hide();
		}
	}

	private void OnPrev(SavegameNavButton button) {
		swipeContainer.RollToPage(currentPage - 1, false);
	}

	private void OnNext(SavegameNavButton button) {
		swipeContainer.RollToPage(currentPage + 1, false);
	}

	private void OnBack(SavegameNavButton button) {
		ToggleInteractive(false);
		splashAnimation.TryPlay(SplashAnimation.PlayOccasion.ToSplash);
	}

	private void OnDeleteButton(SavegameDeleteButton button) {
		for(int i = 0; i < pages.Count; i++) {
			pages[i].ToggleDeleteMode(button.InDeleteMode());
		}
	}

	private void OnPanUpStart() {
		ShowPage();
	}

	private void OnPannedUp() {
		ToggleInteractive(true);
	}

	private void ToggleInteractive(bool on) {
		swipeContainer.AllowInteraction(on);
		for(int i = 0; i < pages.Count; i++) {
			pages[i].ToggleInteractive(on);
		}
	}

	private void OnSavegameSelected(int id) {
		SavegameManager.SetCurrentSavegame(id);
		CityBuilderLoader.LoadGame();
	}

	private void OnSavegameDeleted(int id) {
		SavegameManager.DeleteSavegame(id);
	}

	/// <summary>
	/// Only the last page empties, as the pages before it take its cards.
	/// </summary>
	private void OnPageEmpty(SavegamePage page) {
		int index = pages.IndexOf(page);
		pages.RemoveAt(index);
		Destroy(page.gameObject);
		Destroy(dots[index].gameObject);
		dots.RemoveAt(index);
		UpdateLayout();
		if(currentPage >= pages.Count) {
			swipeContainer.RollToPage(pages.Count - 1, false);
		} else {
			ShowPage();
		}
	}
}
