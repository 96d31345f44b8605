/*
 * Builds the readout for the selected combination card: a color grid, up to two more color slots
 * with plus signs, and the resulting building. ShowForCard works out which colors led to the
 * card's building by following its source building up to two levels. UpdateGraphics shows these
 * colors with staggered pop-in delays when the building or an equivalent has been built. Otherwise
 * it shows unknown placeholders and a dimmed result. A null card shows the fully unknown layout.
 * Selection changes arrive through a static event, subscribed in Start and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombinationReadout : MonoBehaviour {

	[SerializeField]
	private CombinationColorGrid grid;

	[SerializeField]
	private CombinationColorSprite colorBSprite;

	[SerializeField]
	private CombinationColorSprite colorCSprite;

	[SerializeField]
	private CombinationPlusSign plusSprite;

	[SerializeField]
	private CombinationPlusSign extraPlusSprite;

	[SerializeField]
	private CombinationResult resultSprite;

	public float appearDelay = 0.15f;

	private int unknownBuildingId;

	private List<MatchSolver.MatchData> matches;

	private static CombinationReadout instance;

	private MapData mapData;

	private CombinationCard card;

	private void Awake () {

	}

	private void Start () {
		CombinationCard.OnSelectionChange += OnSelectionChange;

		// The readout starts in the unknown layout before any card has been selected.
		OnSelectionChange(null);

		mapData = MapData.GetInstance();
	}

	private bool CheckBuildingBuiltBefore (BuildingType type) {
		bool built = mapData.CheckBuildingBuiltBefore(type);

		// check for equivalents
		BuildingType equivalentType;
		// If the building itself has not been built, an equivalent type from the solver also
		// counts as built.
		if (!built && MatchSolver.GetInstance().TryGetEquivalent(type, out equivalentType)) {
			built = mapData.CheckBuildingBuiltBefore(equivalentType);
		}

		return built;
	}

	private void OnSelectionChange (CombinationCard _card) {
		// Selecting the card that is already shown does not restart the pop-in animation.
		if (card != _card) ShowForCard(_card, 0f); 
	}

	public void ShowForCard (CombinationCard _card, float delay) {
		card = _card;
		
		MatchSolver.MatchData data;
		if (card != null) {
			data = card.GetMatchData();

			bool builtBefore = CheckBuildingBuiltBefore(data.buildingData.buildingID);
			BuildingData dataForSource = null;
			if (data.sourceBuilding != BuildingType.None) {
				dataForSource = MatchSolver.GetInstance().GetDataForType(data.sourceBuilding);
			}

			PaintingColor colorA = PaintingColor.None;
			PaintingColor colorB = PaintingColor.None;
			PaintingColor colorC = PaintingColor.None;

			if (dataForSource != null) {
				switch (data.matchType) {
					case MatchSolver.MatchType.AllSameButOne:
					case MatchSolver.MatchType.Single:

						// The source building's color comes first, followed by the color this
						// match adds.
						colorA = dataForSource.matchData.color;
						colorB = data.color;

						MatchSolver.MatchData sourceMatchData = dataForSource.matchData;

						if (sourceMatchData.sourceBuilding != BuildingType.None) {
							BuildingData dataForSourceOfSource = MatchSolver.GetInstance().GetDataForType(sourceMatchData.sourceBuilding);

							// When the source itself came from another building, the colors shift
							// right so the oldest comes first: the source's source color, then the
							// source color, then this match's color.
							colorC = colorB;
							colorB = colorA;
							colorA = dataForSourceOfSource.matchData.color;
						}
						else {
	
							colorC = PaintingColor.None;
						}

						break;
					case MatchSolver.MatchType.AllSame:
						
						// For an AllSame match only the grid gets a color, and only when the
						// source has no source of its own. Otherwise colorA stays None, and for
						// multi-cell buildings UpdateGraphics shows the source building in the
						// grid instead.
						if (dataForSource.matchData.sourceBuilding == BuildingType.None) {
							colorA = dataForSource.matchData.color;
						}
						else { // different type
							colorA = PaintingColor.None;
						}
						colorB = PaintingColor.None;
						colorC = PaintingColor.None;
						break;
				}
				// The source building type is passed last so the grid can show it when no first
				// color is known.
				UpdateGraphics(colorA, colorB, colorC, builtBefore ? State.Built : State.NotBuilt, data.buildingData.buildingID, data.buildingData.width, data.buildingData.height, delay, dataForSource.buildingID);
			}
			else {
				// Without a source building, the match is a single color producing the building.
				colorA = data.color;
				colorB = PaintingColor.None;
				colorC = PaintingColor.None;
				UpdateGraphics(colorA, colorB, colorC, builtBefore ? State.Built : State.NotBuilt, data.buildingData.buildingID, data.buildingData.width, data.buildingData.height, delay, BuildingType.None);
			}
		}
		else {
			data = null;
			UpdateGraphics (PaintingColor.None, PaintingColor.None, PaintingColor.None, State.None, BuildingType.None, 0, 0, delay, BuildingType.None);
		}
	}

	private void UpdateGraphics (PaintingColor colorA, PaintingColor colorB, PaintingColor colorC, State state, BuildingType buildingType, int width, int height, float delay, BuildingType sourceBuilding) {
		if (matches == null) {
			matches = MatchSolver.GetInstance().GetSingleMatchesAsList();
		}

		switch (state) {
			case State.None:
				grid.SetToUnknown(1, 1);

				// first sign
				plusSprite.ToggleVisible(true);

				// first color
				colorBSprite.ToggleVisible(true);
				colorBSprite.SetToUnknown();

				// extra sign
				extraPlusSprite.ToggleVisible(false);

				// second color
				colorCSprite.ToggleVisible(false);

				// result
				resultSprite.SetToUnknown();
				break;
			case State.Built:
			case State.NotBuilt:
				// Each piece starts appearDelay after the one before it, and the value the grid
				// returns becomes the running delay. Example: if the grid returns 0.15 and
				// appearDelay is 0.15, colorB starts at 0.3, colorC at 0.45 and the result at 0.6.
				bool built = state == State.Built;

				// grid
				if (built) {

					if (width > 1 || height > 1) {
						if (colorA != PaintingColor.None) {
							delay = grid.SetColor(colorA, width, height, delay, appearDelay);
						}
						else {
							delay = grid.SetBuildingType(sourceBuilding, width, height, delay, appearDelay);
						}
					} 
					else {
						delay = grid.SetColor(colorA, width, height, delay, appearDelay);
					}
					
				}
				else {
					// A building that has not been built still shows an unknown grid at its real
					// width and height.
					grid.SetToUnknown(width, height);
				}

				// first color // the one to the right
				if (colorB != PaintingColor.None) {
					delay += appearDelay;

					colorBSprite.ToggleVisible(true);

					if (built) {
						colorBSprite.SetColor(colorB, delay);
					}
					else {
						colorBSprite.SetToUnknown();
					}

					// assumes a first color == first sign
					plusSprite.ToggleVisible(true);

				}
				else {
					colorBSprite.ToggleVisible(false);
					plusSprite.ToggleVisible(false);
				}

				// second color
				if (colorC != PaintingColor.None) {
					delay += appearDelay;
					
					colorCSprite.ToggleVisible(true);
					
					if (built) {
						colorCSprite.SetColor(colorC, delay);
					}
					else {
						colorCSprite.SetToUnknown();
					}

					// assumes a second color == second sign
					extraPlusSprite.ToggleVisible(true);
					
				}
				else {
					colorCSprite.ToggleVisible(false);
					extraPlusSprite.ToggleVisible(false);
				}

				// result
				delay += appearDelay;
				if (built) {
					resultSprite.SetBuildingType(buildingType, delay);
				} 
				else {
					// A building that has not been built is shown dimmed, with no tween.
					resultSprite.SetToNotBuilt(buildingType);
				}
				break;
		}
	}

	private void OnDestroy () {
		CombinationCard.OnSelectionChange -= OnSelectionChange;
	}

	/// <summary>
	/// None stands for the empty readout used when no card is selected.
	/// </summary>
	private enum State {
		None,
		Built,
		NotBuilt
	}
}
