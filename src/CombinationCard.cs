/*
 * Shows one building from a match result on a selectable card, with a lock and a dimmed building
 * when that building, or an equivalent type, has not been built before. The static
 * OnSelectionChange event links every card: a click selects this card and raises the event, and
 * each card holding different match data deselects itself, while ClearSelection raises it with
 * null to deselect all. SetMatchData may run before Start; the data is kept and applied once Start
 * runs.
 */
using UnityEngine;
using System;

public class CombinationCard : MonoBehaviour
{
	[SerializeField]
	CombinationCardBuilding building;

	[SerializeField]
	tk2dSprite lockSprite;

	[SerializeField]
	tk2dAnimatedSprite selectionFrame;

	MatchSolver.MatchData data;

	bool started = false;

	NSObbeTorIAP.IAPPagedSwipeContainerItem item = null;

	bool selected = false;

	bool built = false;

	MapData mapData;

	public static event Action<CombinationCard> OnSelectionChange;

	void Start()
	{
		item = GetComponent<NSObbeTorIAP.IAPPagedSwipeContainerItem>();
		
		mapData = MapData.GetInstance();

		started = true;
		// Replays match data that was set before Start, when item and mapData were not yet
		// available.
		SetMatchData(data);

		OnSelectionChange += OnSelectionChangeInternal;
	}

	public static void ClearSelection()
	{
		if (OnSelectionChange != null)
			OnSelectionChange(null);
	}

	void OnSelectionChangeInternal(CombinationCard card)
	{
		// Match data is compared by reference, so the clicked card, which also receives its own
		// event, stays selected.
		if (card == null || data != card.GetMatchData())
		{
			if (selected)
			{
				selected = false;
				UpdateSelectionGraphics();
			}
		}
	}

	void OnClick(NSObbeTorIAP.IAPPagedSwipeContainerItem item)
	{
		selected = true;
		UpdateSelectionGraphics();

		if (OnSelectionChange != null)
			OnSelectionChange(this);
	}

	bool CheckBuildingBuiltBefore(BuildingType type)
	{
		bool built = mapData.CheckBuildingBuiltBefore(type);

		if (!built)
		{
			BuildingType equivalent;

			// A building not built under its own type still counts as built if its equivalent type
			// was.
			if (MatchSolver.GetInstance().TryGetEquivalent(type, out equivalent))
			{
				built = mapData.CheckBuildingBuiltBefore(equivalent);
			}
		}

		return built;
	}

	public void SetMatchData(MatchSolver.MatchData _data)
	{
		data = _data;

		if (!started)
			return;

		if (data != null)
		{
			built = CheckBuildingBuiltBefore(data.buildingData.buildingID);
			AttachListener();
		}
		else
		{
			// With no data the click listener is removed, so an empty card cannot be selected.
			item.OnClick -= OnClick;
		}

		UpdateStaticGraphics();
		UpdateSelectionGraphics();
	}

	public MatchSolver.MatchData GetMatchData()
	{
		return data;
	}

	void AttachListener()
	{
		// Removing first keeps repeated SetMatchData calls from subscribing OnClick more than
		// once.
		item.OnClick -= OnClick;
		item.OnClick += OnClick;
	}

	void UpdateStaticGraphics()
	{
		if (!started)
			return;

		if (data != null)
		{
			lockSprite.renderer.enabled = !built;

			building.ToggleVisible(true);
			building.ShowDimmed(!built);
			building.SetBuildingType(data.buildingData.buildingID);
		}
		else
		{
			lockSprite.renderer.enabled = false;

			building.ToggleVisible(false);
		}
	}

	void UpdateSelectionGraphics()
	{
		if (!started)
			return;

		// Playing, jumping to a frame and stopping leaves a fixed frame: 0 for a built building, 1
		// for a locked one.
		selectionFrame.Play();
		selectionFrame.SetFrame(built ? 0 : 1);
		selectionFrame.Stop();

		selectionFrame.renderer.enabled = selected;
	}

	void OnDrawGizmos()
	{

	}

	public void ToggleInteractive(bool on)
	{
		collider.enabled = on;
	}

	void OnClearInternal()
	{
		if (selected)
		{
			selected = false;
			UpdateSelectionGraphics();
		}
	}

	void OnDestroy()
	{
		OnSelectionChange -= OnSelectionChangeInternal;
	}

	/// <summary>
	/// Selects the card exactly as a click would, including raising OnSelectionChange.
	/// </summary>
	public void Select()
	{
		OnClick(item);
	}
}
