/// <summary>
/// Enumerates connection shapes; Horizontal is 0, so Vertical through TNorth run 1 to 10, and None
/// sits after them at 11.
/// </summary>
public enum TrafficConnectionType
{
    None = 11,
    Horizontal = 0,
    Vertical,
    BendSE,
    BendWS,
    BendWN,
    BendNE,
    CrossRoad,
    TSouth,
    TWest,
    TEast,
    TNorth
}
