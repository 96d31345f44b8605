using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RecipeBookTests : GameTest
{
    /// <summary>Starts the city with these buildings built before, taps the ring and returns what
    /// the cameras show once the book is open.</summary>
    private List<string> OpenBook(params BuildingType[] built)
    {
        foreach (BuildingType type in built) PlayerPrefs.SetInt("BuiltBefore" + (int)type, 1);
        host.Start("game");
        host.Wait(2);
        Vector3 ring = GameObject.Find("HudCamera").GetComponent<Camera>().WorldToScreenPoint(GameObject.Find("CombinationPanelRing").collider.bounds.center);
        host.Tap(ring.x, ring.y);
        host.Wait(3);
        return host.Look();
    }

    /// <summary>The content shown for the object whose path ends so, or null when it is not seen.</summary>
    private static string Shown(List<string> look, string pathEnd)
    {
        string line = look.Find(l => l.Contains("/" + pathEnd + " at ("));
        return line == null ? null : line.Substring(line.IndexOf(") ") + 2);
    }

    [Fact]
    public void ReadoutShowsTheThreeColoursOfARecipeTwoLevelsDeep()
    {
        // Pink on a shop, which is yellow on a house, which is red on grass. The only recipe
        // discovered comes first, and opening the book selects the first card.
        List<string> look = OpenBook(BuildingType.IceCreamShop);

        Assert.Equal("sprite IceCreamShop", Shown(look, "Page/Card/Building"));
        Assert.Equal("sprite color_red", Shown(look, "Grid/Color0-0"));
        Assert.Null(Shown(look, "Grid/Color0-1"));
        Assert.Equal("sprite color_yellow", Shown(look, "Align/ColorB"));
        Assert.Equal("sprite color_pink", Shown(look, "Align/ColorC"));
        Assert.Equal("sprite IceCreamShop", Shown(look, "Result/Building"));
    }

    [Fact]
    public void DiscoveredRecipesComeFirstPlainAndTheRestLockedAndDimmed()
    {
        // The tall airport counts as discovered through its wide equivalent.
        List<string> look = OpenBook(BuildingType.House, BuildingType.AirportHorizontal);

        Assert.Equal("sprite AirportVertical", Shown(look, "Page/Card/Building"));
        Assert.Null(Shown(look, "Page/Card/Lock"));
        Assert.Equal("sprite House", Shown(look, "Page/Card1-0/Building"));
        Assert.Null(Shown(look, "Page/Card1-0/Lock"));
        Assert.Equal("sprite SoccerField (buildingicons_dimmed)", Shown(look, "Page/Card2-0/Building"));
        Assert.Equal("sprite lock", Shown(look, "Page/Card2-0/Lock"));
    }
}
