/*
 * Keeps the scene's pool of animals and ties it to the map. Awake registers the static instance
 * and creates the list. Initialize subscribes to map view updates and building changes, then
 * builds a respawning view over that list using this class's callbacks. Animals added before
 * Initialize go straight into the list, and later ones go through the respawning view. Building
 * placements notify animals on or beside the changed cell and animals near it in world space.
 * Spawning is gated by a flag that stays false until ToggleAllowSpawn sets it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class AnimalsView : MonoBehaviour
{
    #region Constants
    private const int MaxAnimalSpawnOnNewColumn = 1;
    private const float ViewStationarySpawnInterval = 2F; // in seconds
    #endregion

    #region Inspector
    #endregion

    #region Fields
    /// <summary>
    /// Set in Awake and returned by GetInstance, so other code must not call GetInstance before
    /// this object's Awake has run.
    /// </summary>
    private static AnimalsView instance;
    
    private MapView mapView;
    private MapData mapData;
    private GenericRespawningView<GameAnimal> respawnView;

    private List<GameAnimal> animals;
    private bool allowSpawn;
    /// <summary>
    /// Scratch fields reused by the notify loops instead of locals.
    /// </summary>
    private List<GameAnimal> occupants;
    private GameAnimal animal;
    #endregion

    #region Methods
    public static AnimalsView GetInstance()
    {
        return AnimalsView.instance;
    }

    void Awake()
    {
        AnimalsView.instance = this;

        this.animals = new List<GameAnimal>();
    }

    /// <summary>
    /// MapData and MapView instances must already exist, because they are fetched and subscribed to
    /// here.
    /// </summary>
    public void Initialize()
    {
        this.mapData = MapData.GetInstance();
        this.mapView = MapView.GetInstance();

        this.mapView.onUpdate += this.OnMapViewUpdate;
        this.mapData.onBuildingSet += this.OnBuildingSet;

        // The respawning view receives the same list object that AddAnimal fills before
        // initialization, so those earlier animals are part of its pool.
        this.respawnView = new GenericRespawningView<GameAnimal>(this.animals, 
                                                                 AnimalsView.MaxAnimalSpawnOnNewColumn, 
                                                                 0, 
                                                                 AnimalsView.ViewStationarySpawnInterval, 
                                                                 this.CheckAnimalPresent, 
                                                                 this.AppearAnimal, 
                                                                 this.HideAnimal, 
                                                                 this.CheckCell, 
                                                                 this.CheckAnimalAllowedToSpawn, 
                                                                 false);
    }

    public void AddAnimal(GameAnimal animal)
    {
        // Before Initialize, respawnView is null, so the animal only joins the shared list.
        if (this.respawnView == null)
        {
            this.animals.Add(animal);
        }
        else
        {
            this.respawnView.AddReusableObject(animal);
        }
    }

    public void ToggleAllowSpawn(bool _allow)
    {
        this.allowSpawn = _allow;
    }
    #endregion

    #region Respawn events
    private bool CheckAnimalAllowedToSpawn(GameAnimal animal)
    {
        return this.allowSpawn;
    }

    private bool CheckAnimalPresent(GameAnimal animal, out MapCell cell)
    {
        cell = animal.GetCurrentCell();

        return animal.IsPresent();
    }

    private void AppearAnimal( GameAnimal animal, MapCell cell, bool isScatter, bool isScrolling)
    {
        animal.AppearAt(cell, true);
    }

    private void HideAnimal(GameAnimal animal)
    {
         animal.Hide();
    }

    /// <summary>
    /// Accepts a cell only if it has no water, shares a row or column with its building main cell,
    /// and has no occupants, so two animals never spawn on one cell.
    /// </summary>
    private bool CheckCell(MapCell cell, int startX, int endX)
    {
        if (cell.waterType == MapCell.WaterType.None)
        {
            if (cell.buildingMainCell.yIndex == cell.yIndex || cell.buildingMainCell.xIndex == cell.xIndex)
            {
                if (cell.occupants.Count == 0)
                {
                    return true;
                }
            }
        }

        return false;
    }
    #endregion

    #region Map Events
    /// <summary>
    /// Forwards every map view update unchanged, so Initialize must have created respawnView before
    /// the first update arrives.
    /// </summary>
    private void OnMapViewUpdate(int _visibleStart, int _visibleEnd, int changedStart, int changedEnd, MapView.MapViewEventType eventType)
    {
        this.respawnView.UpdateView(_visibleStart, _visibleEnd, changedStart, changedEnd, eventType);
    }

    /// <summary>
    /// Neighbours n, s, w and e may be null at the map edge, which NotifyOnCell handles.
    /// </summary>
    public void OnBuildingSet(MapCell cell, BuildingType prevBuilding)
    {
        //Animal moving around
        this.NotifyOnCell(cell, cell);
        this.NotifyOnCell(cell.n, cell);
        this.NotifyOnCell(cell.s, cell);
        this.NotifyOnCell(cell.w, cell);
        this.NotifyOnCell(cell.e, cell);

        //Animal not yet at the cell
        ReadOnlyCollection<GameAnimal> allAnimals = GameAnimal.GetAllAnimals();
        for (int i = 0; i < allAnimals.Count; i++)
        {
            this.animal = allAnimals[i];
            // Covers animals heading toward the cell but not yet listed as occupants; 2.5 world
            // units is the cut-off.
            if (Vector3.Distance(animal.GetTransform().position, cell.position) < 2.5f)
            {
                this.animal.NotifyBuildingChanged(cell);
            }
        }
    }

    private void NotifyOnCell(MapCell onCell, MapCell aboutCell)
    {
        // Returns early for a missing neighbour.
        if (onCell == null)
        {
            return;
        }

        this.occupants = onCell.occupants;
        for (int i = 0; i < this.occupants.Count; i++)
        {
            this.animal = this.occupants[i];
            this.animal.NotifyBuildingChanged(aboutCell);
        }
    }
    #endregion
}
