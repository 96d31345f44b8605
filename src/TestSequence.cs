/*
 * Stress driver that a touch toggles on or off. While on, it picks one random visible cell every
 * 0.3 s of real time. If a building's main cell is picked, it recolours that building with a
 * colour the match solver pairs with its type, or deletes the building when there is none. On the
 * first active frame it builds an index array of visible cell positions and a lookup from building
 * type to its matching colours.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TestSequence : MonoBehaviour
{

    bool active;
    int[] places;
    int cellsInView;
    PaintingColor[] allColors;
    bool firstUpdate = true;
    bool testing;
    Dictionary<BuildingType, List<PaintingColor>> matches;
    void Awake()
    {
        
    }

    void Start()
    {
        allColors = (PaintingColor[])System.Enum.GetValues(typeof(PaintingColor));

        // Each touch flips testing, and Update does nothing while it is false.
        GetComponent<UnityInputDetectorBehaviour>().OnTouch += delegate(UnityInputDetectorTouch touch) {
            testing = !testing;
        };
    }

    float nextPlaceTime;
    void Update()
    {
        if (!testing)
        {
            return;
        }

        if (firstUpdate)
        {
            // The cell count is the number of visible columns times the map height. places starts
            // as the identity sequence 0, 1, 2 and so on.
            cellsInView = MapView.VisibleColumns * MapData.GetInstance().GetHeight();
            places = new int[cellsInView];

            for (int i = 0; i < places.Length; i++)
            {
                places[i] = i;
            }

            List<MatchSolver.MatchData> solved = MatchSolver.GetInstance().GetSingleMatchesAsList();
            matches = new Dictionary<BuildingType, List<PaintingColor>>();
            // Several match entries for the same source building add up in one list, and duplicate
            // colours are kept.
            foreach (MatchSolver.MatchData data in solved)
            {
                if (!matches.ContainsKey(data.sourceBuilding))
                {
                    matches[data.sourceBuilding] = new List<PaintingColor>();
                }
                matches[data.sourceBuilding].Add(data.color);
            }

            firstUpdate = false;
        }

        int visibleStart, visibleEnd;
        MapView.GetInstance().GetColumnsInView(out visibleStart, out visibleEnd);

        // Real time is used, so time scale does not affect the pace. nextPlaceTime starts at zero,
        // so the first active frame already places.
        if (nextPlaceTime < Time.realtimeSinceStartup)
        {
            nextPlaceTime = Time.realtimeSinceStartup + 0.3f;

            int amt = 1;
            for (int i = 0; i < amt; i++)
            {
                MapData mapData = MapData.GetInstance();
                
                int random = Mathf2.BetterRandomInt(0, cellsInView - amt - 1);

                int selectedPlace = places[random];

                //cut it out
                places[random] = places[cellsInView - i - 1];
                places[cellsInView - i - 1] = selectedPlace;

                //now, selectedplace is our place
                int column = (selectedPlace % MapView.VisibleColumns);
                // Places map row by row over the visible columns. With 10 columns, place 23 gives
                // column 3 and row 2.
                int row = (selectedPlace - column) / MapView.VisibleColumns;

               
                // The column wraps round the map width. With width 40, visibleStart 38 and column
                // 3, the result is (38 + 3) % 40 = 1.
                int tryWIndex = (visibleStart + column) % mapData.GetWidth();
                int tryHIndex = row;
     
                // The data array is row-major, so the index is row × width + column.
                int indx = tryHIndex * MapData.GetInstance().GetWidth() + tryWIndex;


                
                MapCell cell = mapData.data[indx];

                // Only a building's main cell is acted on. Any other pick skips this round with no
                // retry.
                if (cell.buildingMainCell != cell)
                {
                    continue;
                }

                List<PaintingColor> colors = null;
                matches.TryGetValue(cell.buildingID, out colors);

                BuildingType selectedBuilding = cell.buildingID;
                if (colors == null)
                {
                    mapData.DeleteAt(cell.xIndex, cell.yIndex);
                }
                else
                {
                    // A random colour is chosen from the list of colours matched for this building
                    // type.
                    mapData.ApplyColorAt(colors[Mathf2.BetterRandomInt(0, colors.Count - 1)], cell);
                }


                    
            }

        }
    }
}
