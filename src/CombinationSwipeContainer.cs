/*
 * Gathers every single, multi and all-but-one match from the solver, drops buildings wider than
 * two cells, and spreads the rest over pages of twelve cards inside a paged swipe container.
 * Initialize must run before Refresh, SelectFirstCard or ToggleInteractive, because it creates the
 * match list and the page list. Pages after the scene page are clones stacked below it. Each
 * refresh sorts the matches so built buildings come first, refills the pages in order and resizes
 * the content collider to fit the filled rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombinationSwipeContainer : MonoBehaviour {
	
	[SerializeField]
	private NSObbeTorIAP.IAPPagedSwipeContainer swipeContainer;

	[SerializeField]
	private GameObject contentContainer;

	[SerializeField]
	private CombinationPage firstPage;

	private List<CombinationPage> pages;

	private MatchSolver solver;
	private MapData mapData;
		
	private List<MatchSolver.MatchData> matches;
	private Dictionary<BuildingType, BuildingType> wideEquivalents;

	private BoxCollider contentCollider;
	private BoxCollider swipeCollider;

	private bool interactive;
	
	private void Awake () {
		wideEquivalents = new Dictionary<BuildingType, BuildingType>();

		// Fetched here, not in Start: CombinationPanel.Start calls Initialize at once when the game
		// is already initialized, which can come before this Start.
		mapData = MapData.GetInstance();
		solver = MatchSolver.GetInstance();

		contentCollider = contentContainer.collider as BoxCollider;
		swipeCollider = swipeContainer.collider as BoxCollider;
	}
		
	public void Initialize () {
		GetMatches();
		CreatePages();

		RefreshPageData();

		swipeContainer.RollToPage(pages.Count - 1, true);
	}

	public void Refresh () {
		RefreshPageData();
	}

	private void GetMatches () {
		matches = new List<MatchSolver.MatchData>();

		matches.AddRange(MatchSolver.GetInstance().GetSingleMatchesAsList());
		matches.AddRange(MatchSolver.GetInstance().GetMultiMatchesAsList());
		matches.AddRange(MatchSolver.GetInstance().GetMultiButOneMatchesAsList());
		
		// The loop runs backwards so removing an entry does not shift the indices still to be
		// checked.
		for (int i = matches.Count - 1; i >= 0; i--) {
			MatchSolver.MatchData match = matches[i];
			if (match.buildingData.width > 2) {
				matches.RemoveAt(i);
			}
		}
	}

	private void CreatePages () {
		pages = new List<CombinationPage>();

		// Example: 30 matches give ceil(30/12) = 3 pages, so the scene page plus two clones. With
		// no matches the count is 0, but the scene page is still added.
		int pageCount = Mathf.CeilToInt((float)matches.Count / CombinationPage.CardsPerPage);

		pages.Add(firstPage);
		for (int i = 1; i < pageCount; i++) {
			GameObject clone = Instantiate(firstPage.gameObject) as GameObject;
			clone.name = firstPage.name + i;
			CombinationPage clonePage = clone.GetComponent<CombinationPage>();
			clonePage.transform.parent = firstPage.transform.parent;
			// Each clone sits one full page height below the page before it.
			clonePage.transform.localPosition = firstPage.transform.localPosition + new Vector3(0, -firstPage.GetFullHeight()*i, 0);
			pages.Add(clonePage);
		}

		UpdateCollider();
	}

	private void UpdateCollider () {
		int pageCount = pages.Count;
			
		BoxCollider collider = contentContainer.GetComponent<BoxCollider>();
		Vector3 newExtents = collider.extents;
		// The extents are half the content height: every page but the last counts at the first
		// page's height, and the last counts at its own. Example: first page h, last page with 4
		// cards at h/2, and 3 pages give 2*h*0.5 + 0.011 + h/4.
		newExtents.y = (pageCount - 1f) * firstPage.GetHeight() * 0.5f + 0.011f;
					   
		newExtents.y += pages[pages.Count-1].GetHeight() * 0.5f;
		Debug.LogWarning("first page height " + firstPage.GetHeight());
		Debug.LogWarning("last page height " + pages[pages.Count-1].GetHeight());
		collider.extents = newExtents;

		Vector3 newCenter = collider.center;
		// Moving the centre down by the extents keeps the top edge half a first-page height above
		// the origin while the box grows downward.
		newCenter.y = -newExtents.y + firstPage.GetHeight() * 0.5f;

		collider.center = newCenter;
	}

	private void RefreshPageData () {
		// The list is sorted in place, so the page order follows the new sort.
		matches.Sort(SortMatches);

		List<MatchSolver.MatchData> tmpMatches = new List<MatchSolver.MatchData>();
		int currentPage = 0;
		for (int i = 0; i < matches.Count; i++) {
			tmpMatches.Add(matches[i]);
			// SetData copies the list, so tmpMatches can be cleared and reused for the next page.
			if (tmpMatches.Count >= CombinationPage.CardsPerPage) {
				pages[currentPage].SetData(tmpMatches);
				currentPage++;
				tmpMatches.Clear();
			}
		}

		// A remainder of fewer than twelve matches goes to the next page.
		if (tmpMatches.Count > 0) {
			pages[currentPage].SetData(tmpMatches);
		}

		UpdateCollider();
	}

	public CombinationCard SelectFirstCard () {
		return pages[0].SelectFirstCard();
	}

	private bool CheckBuildingBuiltBefore (BuildingType type) {
		bool built = mapData.CheckBuildingBuiltBefore(type);
		
		// check for equivalents
		BuildingType equivalentType;
		if (!built && MatchSolver.GetInstance().TryGetEquivalent(type, out equivalentType)) {
			built = mapData.CheckBuildingBuiltBefore(equivalentType);
		}
		
		return built;
	}

	/// <summary>
	/// Built buildings, or those with a built equivalent, come first; within each group higher
	/// building IDs come first. Example: built 5 sorts before unbuilt 9, and built 7 sorts before
	/// built 3.
	/// </summary>
	private int SortMatches (MatchSolver.MatchData a, MatchSolver.MatchData b) {
		aUnlocked = CheckBuildingBuiltBefore(a.buildingData.buildingID);
		bUnlocked = CheckBuildingBuiltBefore(b.buildingData.buildingID);

		if (aUnlocked != bUnlocked) {
			return aUnlocked ? -1 : 1;
		}

		return ((int)b.buildingData.buildingID).CompareTo((int)a.buildingData.buildingID);
	}

	private bool aUnlocked;
	private bool bUnlocked;

	public void ToggleInteractive (bool on) {
		interactive = on;

		swipeContainer.collider.enabled = on;
		swipeContainer.AllowInteraction(on);
		contentContainer.collider.enabled = on;

		for (int i = 0; i < pages.Count; i++) {
			pages[i].ToggleInteractive(on);
		}

	}

	public void SetToTop () {
		// Interaction is switched on around the jump to the top, then returned to the state last
		// set by ToggleInteractive.
		swipeContainer.AllowInteraction(true);
		swipeContainer.SetToPercentage(0f);
		swipeContainer.AllowInteraction(interactive);
	}
}
