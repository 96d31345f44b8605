using UnityEngine;
using System.Collections.Generic;

#if UNITY_EDITOR

public class EditorAnimalEntryForce : MonoBehaviour {
	
	private BuildingRaycaster raycaster;
	
	// Use this for initialization
	void Start ()
	{	
		raycaster = new BuildingRaycaster();
		MapView.GetInstance().onUpdate += OnMapViewUpdate;
	}
	
	void OnDestroy ()
	{
		MapView.GetInstance().onUpdate -= OnMapViewUpdate;
	}
	
	private void OnMapViewUpdate(int newStartColumn, int newEndColumn, int changedStart, int changedEnd, MapView.MapViewEventType eventType)
	{
		if (Application.isEditor && Input.GetMouseButtonDown(1)) 
		{
			Vector2 gridPos;
			raycaster.GetMapPositionUnderScreenPosition(Input.mousePosition, out gridPos);
			
			if (gridPos.y >= 0 && gridPos.y < MapData.GetInstance().GetHeight())
			{
				MapCell cell = MapData.GetInstance().GetCellAt((int)gridPos.x, (int)gridPos.y);
			
				if (cell.building != null)
				{
					if (cell.building.CanAttachAnimal())
					{
						List<GameAnimal> animals = UnityObjectHelper.FindObjectsByTypeAsList<GameAnimal>();
						
						GameAnimal animalToUse = null;
						
						foreach(GameAnimal animal in animals)
						{
							if (animal.GetState() == GameAnimal.State.Walking)
							{
								animalToUse = animal;
							}
						}
						
						if (animalToUse != null)
						{
							animalToUse.Hide();
							animalToUse.AppearAt(cell, false);
							animalToUse.SwitchToState(GameAnimal.State.EnterBuilding, cell, Vector3.zero);
						}

					}
				}
			}
		}
	}
}

#endif // UNITY_EDITOR
