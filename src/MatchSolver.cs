using UnityEngine;
using System.Collections.Generic;

public class MatchSolver
{
    
    // For single block solves
    // buildingDatas            lookup         building ID              data                                                   required per process
    //                                                                                                                        and due to straight only flag
    private Dictionary<BuildingType, BuildingData>  buildingDatas;      

    // For multi block solves
    // multiMatches             lookup/result   building ID             MatchData(s)/BuildingData(resulting building id)       updated per process, stays the same through processes
    // multiButOneMatches       lookup/result   building ID + color     MatchData/ BuildingData(resulting building id)         updated per process, stays the same through process
    // singleMatches            lookup/result   building ID + color     BuildingData(resulting building id)                    updated per process, stays the same through process
    private Dictionary<int, MatchData>              multiMatches;
    private Dictionary<int, MatchData>              multiButOneMatches; // Special conditions, for example a board of 5x5 where one cell of a certain color will destroy or change the whole grid. Needs to be handled separetely or sucks up a lot of write/read time for bigger boards.
    private Dictionary<int, MatchData>              singleMatches;

    // lookup           building ID -> Tile remaps
    private List<MatchData> tilesMatches;

    // Static stuff
    private static MatchSolver instance;


    // Vars
    List<MatchData> createAroundEdgeMatches;
    /// <summary>
    /// This is static, yet the constructor recreates it; the singleton runs that constructor once.
    /// </summary>
    static Dictionary<BuildingType, BuildingType> equivalents;

    MapCell butOnePresent;
    bool butOneSolved;

    // Class helpers
    int index;
    MatchData matchData;
    int subID;
    MapCell situationCell;


    #region Constructeur
    private MatchSolver()
    {
        buildingDatas = new Dictionary<BuildingType, BuildingData>();
        multiMatches = new Dictionary<int, MatchData>();
        multiButOneMatches = new Dictionary<int, MatchData>();
        singleMatches = new Dictionary<int, MatchData>();
        tilesMatches = new List<MatchData>();
        equivalents = new Dictionary<BuildingType, BuildingType>();
    }
    #endregion


    #region Singleton
    public static MatchSolver GetInstance()
    {
        if(instance == null)
        {
            instance = new MatchSolver();
        }

        return instance;
    }
    #endregion

    public void Initialize(int width, int height)
    {
        createAroundEdgeMatches = new List<MatchData>();
    }

    /// <summary>
    /// Throws KeyNotFoundException for a type that no rule produces.
    /// </summary>
    public BuildingData GetDataForType(BuildingType type)
    {
        return buildingDatas[type];
    }

    #region Rules
    // Rule systems differ slightly per input, as the input size has an influence on our solutions, hence the registration of rule sets being a bit tedious
    // One rule can never be applied if a more elaborate rule set if found, in those cases the smaller sets are ignored in the detection process.
    // Example of a rule: 3x3 of color 3 = building 4.

    // Basic match, source building X + color 1 = resulting building Y
    public void RegisterColorMatchPattern(BuildingType sourceBuildingID, PaintingColor color, BuildingType resultingBuildingID, MapCell.TrafficType trafficType, bool straightTrafficOnly, bool isWater, int amount, bool isWalkable) {
        
        // Calculate lookup index
        index = (int)sourceBuildingID | ((int)color << 8);

        // Register building data
        BuildingData data = new BuildingData();
        data  .width = 1;
        data .height = 1;
        data .buildingID = resultingBuildingID;
        data .isWater = isWater;
        data .trafficType = trafficType;
        data .straightTrafficOnly = straightTrafficOnly;
        data .randomAmount = amount;
        data.isWalkable = isWalkable;

        // Data is keyed by the resulting type, so when two rules produce the same building,
        // GetDataForType only sees the data registered last.
        buildingDatas[resultingBuildingID] = data;

        // Register match data
        matchData = new MatchData();
        matchData.buildingData = data;
        matchData.color = color;
        matchData.sourceBuilding = sourceBuildingID;
        matchData.matchType = MatchType.Single;
        data.matchData = matchData;
        singleMatches[index] = matchData;
    }

    // Area match, source buildings NxM = resulting buildings NxM
    public void RegisterAreaMatchPatternSingleReplace(BuildingType sourceBuildingID, BuildingType resultingBuildingID, int width, int height, int amount) {

        // Only exactly 1x1 is rejected; strips such as 1x3 are accepted. Nothing is registered
        // after the error.
        if(width <= 1 && height <= 1)
        {
            Debug.LogError("Size for matching group must be larger than 1x1!");
            return;
        }

        // Register buildingData
        BuildingData data = new BuildingData();
        data.width = width;
        data.height = height;
        data.buildingID = resultingBuildingID;
        data.randomAmount = amount;
        data.isWater = false;

        buildingDatas[resultingBuildingID] = data;

        // Register matchData
        matchData = new MatchData();
        matchData.sourceBuilding = sourceBuildingID;
        matchData.matchType = MatchType.AllSame;
        matchData.buildingData = data;
        data.matchData = matchData;

        // Register lookup
        index = (int)sourceBuildingID;
        // This replaces any entry for this source, including a plus-color rule that already holds
        // secondaries, so register AllSame rules before plus-color rules of the same source.
        multiMatches[index] = matchData;
    }

    // Area match plus color, source buildings NxM + color 1 = resulting buildings NxM
    public void RegisterAreaMatchPlusColor(BuildingType sourceBuildingID, BuildingType resultingBuildingID, int width, int height, PaintingColor color, int amount) {

        if(width <= 1 && height <= 1)
        {
            Debug.LogError("Size for matching group must be larger than 1x1!");
            return;
        }

        // Create index
        index = (int)sourceBuildingID | ((int)color << 8);

        // Register buildingData
        BuildingData data = new BuildingData();
        data.width = width;
        data.height = height;
        data.buildingID = resultingBuildingID;
        data.randomAmount = amount;
        data.isWater = false;

        buildingDatas[resultingBuildingID] = data;

        // Register matchData
        matchData = new MatchData();
        matchData.matchType = MatchType.AllSameButOne;
        matchData.sourceBuilding = sourceBuildingID;
        matchData.buildingData = data;
        matchData.color = color;
        data.matchData = matchData;

        // Register lookup
        multiButOneMatches[index] = matchData;

        // Register singleID if first priority is clear but the next lookup table needs to be checked.
        index = (int)sourceBuildingID;

        // The first rule registered for a source building becomes its primary entry. Later
        // plus-color rules for that source are appended to its secondaryMatches.
        MatchData otherMatch;

        if(multiMatches.TryGetValue(index, out otherMatch))
        {
            otherMatch.secondaryMatches.Add(matchData);
        }
        else
        {
            multiMatches[index] = matchData;
        }
    }

    #endregion


    #region Applying colors

    /// <summary>
    /// Single rules apply at once through the callback with initiallySolve false. A plus-color hit
    /// only flags the cell for the next CrudeSolve and returns false. Only the first such cell is
    /// kept until that solve clears it.
    /// </summary>
    public bool ApplyColorAt(PaintingColor color, MapCell cell, OnDetermineMapSingleUpdate callback)
    {
        // Get lookup index
        index = (int)cell.buildingID | ((int)color << 8);

        // Check 1x1 lookups
        if(singleMatches.TryGetValue(index, out matchData))
        {
            callback(cell, matchData.buildingData, false);
            return true;
        }

        // Check 1x1 'but one' lookups
        if(multiButOneMatches.TryGetValue(index, out matchData) && butOnePresent == null)
        {
            butOnePresent = cell;
            cell.useForButOneMatch = true;
        }

        
        // No match found
        return false;
    }

    // Returns true if there is a possibility that this color + situation would result in a match when paintad on this block
    public bool WillCombine(PaintingColor color, MapCell cell)
    {
        // The key packs the building into the low 8 bits and the color above them: building 4 with
        // color 3 gives 4 | (3 << 8) = 772. Keys stay distinct only while building values stay
        // below 256.
        index = (int)cell.buildingID | ((int)color << 8);


        if(singleMatches.TryGetValue(index, out matchData))
        {
            return true;
        }

        return false;
    }

    #endregion
    #region Area colors


    /// <summary>
    /// Walks the grid row by row from map[0] through e links, moving up a row with n. Block rules
    /// report through blockCallback with initiallySolve true. butOneFailedToSolve receives the
    /// painted cell when its plus-color rule matched nowhere.
    /// </summary>
    public void CrudeSolve(ref MapCell[] map, int width, int height, OnDetermineMapBlockUpdate blockCallback, out MapCell butOneFailedToSolve)
    {
        butOneFailedToSolve = null;
        butOneSolved = false;

        // Reset
        for (int i = 0; i < map.Length; i++)
        {
            map[i].processed = false;
        }

        MapCell row = map[0];
        MapCell cell = row;
        
        bool succeeded = false;

        // Process
        for (int y = 0; y < height; y++) {
			for (int x = 0; x < width; x++) {

				if(cell.processed)
				{
					cell = cell.e;
					continue;
				}

                // Check for block match
                if(multiMatches.TryGetValue((int)cell.buildingID, out matchData))
                {
                    // The primary rule is tried first. Secondaries are tried in registration order
                    // only after it fails, and the first one that matches is used.
                    succeeded = Match(cell, matchData, true);

                    if(!succeeded)
                    {
                        // Was not the highest priority fill situation
                        // Check others
                        for (int i = 0; i < matchData.secondaryMatches.Count; i++)
                        {
                            MatchData match = matchData.secondaryMatches[i];

                            
                            if(Match(cell, match, true))
                            {
                                matchData = match;
                                succeeded = true;
                                break;
                            }
                        }
                    }

                    if(succeeded)
                    {
                        blockCallback(cell, matchData.buildingData, true);

                        if(matchData.matchType == MatchType.AllSameButOne)
                        {
                            butOneSolved = true;
                        }
                    }
                }
                
                cell = cell.e;
            }

            row = row.n;
            cell = row;
        }

        if (butOnePresent != null) {
            butOnePresent.useForButOneMatch = false;
        }

        // butOneSolved is set by any AllSameButOne success during the scan, not only one covering
        // butOnePresent. The flag and marker are cleared so each paint starts fresh.
        if(butOnePresent != null && !butOneSolved)
        {
            butOneFailedToSolve = butOnePresent;
        }

        butOnePresent = null;
    }

    /// <summary>
    /// Checks a block of width by height whose south-west cell is the given cell, running east
    /// along rows and north between rows. If the same rule also matches from the cell one step
    /// west, this origin is declined, so the block is claimed from its westernmost start. That test
    /// only runs while xIndex is below the rule width.
    /// </summary>
    private bool Match(MapCell cell, MatchData match, bool detectEdgeSituation)
    {
        // It could be the case that the creation of this fill block changes the board in such a fashion
        // that a match is created on an other location
        // First of all, copy the buildingID to check
        BuildingType buildingType = cell.buildingID;
        
        bool matchSuccess = false;

        MapCell head = cell;
        situationCell = cell.w;

        // Are we near the left part?
        if(cell.xIndex < match.buildingData.width && Match(cell.w, match, false))
        {
            return false;
        }

        // Match
        for (int y = 0; y < match.buildingData.height; y++)
        {

            if(cell == null)
            {
                return false;
            }

            for (int x = 0; x < match.buildingData.width; x++) {

                if (match.matchType == MatchType.AllSame)
                {
                    if (cell.buildingID != buildingType)
                    {
                        return false;
                    }

                }
                else if (match.matchType == MatchType.AllSameButOne)
                {
                    // All same otherwise except for the special rule
                    if (cell.buildingID == buildingType)
                    {
                        // An AllSameButOne block needs every cell to share the origin's building,
                        // and at least one cell must be the painted cell flagged in ApplyColorAt.
                        if (cell.useForButOneMatch)
                        {
                            matchSuccess = true;
                        }
                    } else {
                        return false;
                    }
                }

                cell = cell.e;
            }
            head = head.n;
            cell = head;
        }

        if (match.matchType == MatchType.AllSameButOne && !matchSuccess) {
            return false;
        }

        return true;
    }

    #endregion


    #region Menuhelpers
    public List<MatchData> GetSingleMatchesAsList()
    {
        List<MatchData> matches = new List<MatchData>();

        using (Dictionary<int, MatchData>.Enumerator e = singleMatches.GetEnumerator()) {

			while(e.MoveNext())
            {
                matches.Add(e.Current.Value);
            }
		}

        return matches;
    }

    /// <summary>
    /// Holds primary entries only. Secondary rules are reached through each entry's
    /// secondaryMatches.
    /// </summary>
    public List<MatchData> GetMultiMatchesAsList()
    {
        List<MatchData> matches = new List<MatchData>();

        using (Dictionary<int, MatchData>.Enumerator e = multiMatches.GetEnumerator()) {

			while(e.MoveNext())
            {
                matches.Add(e.Current.Value);
            }
		}

        return matches;
    }

    public List<MatchData> GetMultiButOneMatchesAsList()
    {
        List<MatchData> matches = new List<MatchData>();

        using (Dictionary<int, MatchData>.Enumerator e = multiButOneMatches.GetEnumerator()) {

			while(e.MoveNext())
            {
                matches.Add(e.Current.Value);
            }
		}

        return matches;
    }
    #endregion



    #region Equivalents
    /// <summary>
    /// Pairs are stored both ways. Re-pairing overwrites only the sides named: after (A, B) then
    /// (A, C), A maps to C, C maps to A, and B still maps to A.
    /// </summary>
    public void SetEquivalents(BuildingType a, BuildingType b)
    {
        equivalents[a] = b;
        equivalents[b] = a;
    }

    public bool TryGetEquivalent(BuildingType type, out BuildingType ret)
    {
        return equivalents.TryGetValue(type, out ret);
    }
    #endregion

    #region Helpers, enums n stuff

    // Match rules
    public enum MatchType
    {
        AllSame,
        AllSameButOne,
        Single,
    }

    // MatchData
    public class MatchData
    {
        /// <summary>
        /// CrudeSolve tries these in order when this rule does not match.
        /// </summary>
        public List<MatchData> secondaryMatches = new List<MatchData>();
        public PaintingColor color;
        public BuildingType sourceBuilding;
        public BuildingData buildingData;
        public MatchType matchType;
    }


    public enum ReplaceType { One, Tiles };

    #endregion
}
