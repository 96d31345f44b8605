/*
 * Paints or deletes the building on the map cell where a tracked finger is released. A touch that
 * starts over the map claims fingerID, unless a purchase screen or the combination panel is open
 * or the camera just braked hard. Releasing that finger casts its position again and calls
 * TryPaint. TryPaint either deletes the cell's building, shakes it, or records the chosen color in
 * paintedPositions and applies it at once or after a particle effect. Initialize must run first,
 * since TryPaint returns early until it has.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class BuildingPainter : MonoBehaviour
{
	static BuildingPainter instance;

	bool initialized;
	MapData mapLogic;

	BuildingRaycaster buildingCaster;

	void Awake()
	{
		instance = this;

		// Keyed by cell index. An entry means a color is still pending for that cell, and
		// ApplyColorAtIndex removes it.
		paintedPositions = new System.Collections.Generic.Dictionary<int, PaintingColor>();
    }

	public static BuildingPainter GetInstance()
	{
		return instance;
	}

	UnityInputDetectorBehaviour inputDetector;

	System.Collections.Generic.Dictionary<int, PaintingColor> paintedPositions;
	public void Initialize()
	{
		mapLogic = MapData.GetInstance();

		buildingCaster = new BuildingRaycaster();

		inputDetector = GetComponent<UnityInputDetectorBehaviour>();
		inputDetector.OnTouch += OnTouch;
		UnityInputDetectorBehaviour.OnTouchReleaseAnywhere += OnTouchReleaseAnywhere;

		CityBuilderGame.GetInstance().onGameQuit += OnGameQuit;

		cameraRig = GameCameraRig.GetInstance();
		cameraRig.OnAngleChange += OnCameraAngleChange;
		cameraRig.OnBrake += OnCameraBrake;
		lastCameraAngle = GameCameraRig.GetInstance().GetZAngle();

		initialized = true;
	}

	bool cameraBrake;
	float lastCameraAngle;
	GameCameraRig cameraRig;

	void OnCameraAngleChange(float newAngle)
	{
		// Rotating the camera drops the tracked finger, so releasing a rotation drag paints
		// nothing.
		fingerID = -1;
		lastCameraAngle = newAngle;
	}

	public float minCamSpeedToBlock = 10f;

	void OnCameraBrake(float speedBeforeBrake)
	{
		// Abs makes braking in either direction count; with the default 10, a speed of -12 blocks
		// and 8 does not.
		if(Mathf.Abs(speedBeforeBrake) > minCamSpeedToBlock)
		{
			// LateUpdate clears this flag, so it only refuses touches that begin in the same
			// frame.
			cameraBrake = true;
			fingerID = -1;
		}
	}

	int fingerID = -1;
	Vector2 prevPosition;

	bool on = true;
	public void Toggle(bool _on)
	{
		on = _on;
	}

	PaintingColor color;
	bool delete;

	public PaintingColor GetColor()
	{
		return color;
	}

	public bool IsSetToDelete()
	{
		return delete;
	}

	public void SetToColor(PaintingColor _color)
	{
		delete = false;
		color = _color;
	}

	public void SetToDelete()
	{
		delete = true;
		color = PaintingColor.None;
	}

	bool ScreenToMapPosition(Vector2 screenPosition, out Vector2 mapPosition)
	{
		return buildingCaster.GetMapPositionUnderScreenPosition(screenPosition, out mapPosition);
	}

	void OnTouch(UnityInputDetectorTouch touch)
	{
		if (IAPCityConnector.GetInstance().IsScreenCovered())
			return;
		
		if (CombinationPanel.GetInstance().IsOpen())
			return;
		
		Vector2 tempPosition;
		// Only one finger is tracked at a time, and a touch that starts off the map is never
		// claimed.
		if (fingerID == -1 && !cameraBrake && ScreenToMapPosition(touch.position, out tempPosition))
		{
			prevPosition = tempPosition;
			fingerID = touch.fingerId;
		}
	}

	void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
	{
		if (touch.fingerId == fingerID)
		{
			Vector2 tempPosition;
			if (ScreenToMapPosition(touch.position, out tempPosition))
			{
				prevPosition = tempPosition;
				TryPaint();
			}
			// The finger is released even when the release lands off the map, so nothing is
			// painted.
			fingerID = -1;
		}
	}

	void Update()
	{

	}

	void LateUpdate()
	{
		cameraBrake = false;
	}

	void TryPaint()
	{
		if(!initialized || !on)
		{
			return;
		}

		// SetToDelete sets color to None with delete true, so this return only happens before any
		// mode is chosen.
		if (color == PaintingColor.None && !delete)
		{
			return;
		}

		// fingerID still holds the releasing finger here, because OnTouchReleaseAnywhere resets it
		// only after TryPaint returns.
		if (fingerID > -1)
		{
			Vector2 mapPosition;
			Vector2 position;
		
			// The release position, already cast at the release.
			mapPosition = prevPosition;
				
			System.Collections.Generic.List<Vector2> cellPositions = new System.Collections.Generic.List<Vector2>();
			cellPositions.Add(mapPosition);
			fingerID = -1;
	
			MapCell cell;
			for (int j = 0; j < cellPositions.Count; j++)
			{
				position = cellPositions[j];
				// Only the row is range-checked; rows outside 0 to height-1 are skipped.
				if (Mathf2.Between(position.y, 0, mapLogic.GetHeight() - 1))
				{
					cell = MapData.GetInstance().GetCellAt((int)position.x, (int)position.y);

					// A cell that already has a paint pending is skipped, so a second release
					// cannot queue another color before the first is applied.
					if (cell.buildingMainCell.building.IsTransitioning() || paintedPositions.ContainsKey(cell.index))
					{
						continue;
					}
					
					if (delete)
					{
						if (cell.buildingID == BuildingType.None)
						{
							if (!cell.building.IsTransitioning())
							{
								cell.building.Shake();
							}
						}
						else
						{
							mapLogic.DeleteAt(cell.xIndex, cell.yIndex);
						}
					}
					else
					{
						// The color is recorded before branching, because ApplyColorAtIndex reads
						// it later, either now or from OnEffectComplete.
						paintedPositions[cell.index] = color;
						
						if(!MapData.GetInstance().WillCombine(color, cell))
						{
							ApplyColorAtIndex(cell.index);
						}
						else
						{
							// cell.index comes back as the boxed parameter of OnEffectComplete.
							PlacementParticles.EmitAbove(color, cell, OnEffectComplete, cell.index);
						}					
					}
				}
			}
		
			prevPosition = mapPosition;
		}
	}

	void OnEffectComplete(object param)
	{
		int index = (int)param;
		ApplyColorAtIndex(index);
	}

	void ApplyColorAtIndex(int index)
	{
		MapCell cell = MapData.GetInstance().data[index];

		// The color is applied only if the main cell still has a building, but the pending entry
		// is removed either way.
		if (cell.buildingMainCell.building != null)
		{
			PaintingColor col = paintedPositions[index];
			MapData.GetInstance().ApplyColorAt(col, cell);
		}
		paintedPositions.Remove(index);
	}

	void OnGameQuit(CityBuilderGame.QuitState state)
	{
		// Only the static release handler is removed here; the other handlers stay attached.
		UnityInputDetectorBehaviour.OnTouchReleaseAnywhere -= OnTouchReleaseAnywhere;
	}
}
