using UnityEngine;

public static class Mathf2
{
    /// <summary>
    /// Inclusive at both ends.
    /// </summary>
    public static bool Between(int value, int min, int max)
    {
        return value >= min && value <= max;
    }

    /// <summary>
    /// Inclusive at both ends.
    /// </summary>
    public static bool Between(float value, float min, float max)
    {
        return value >= min && value <= max;
    }

    /// <summary>
    /// Inclusive at both ends, so callers pass Count - 1.
    /// </summary>
    public static int BetterRandomInt(int min, int max)
    {
        return Random.Range(min, max + 1);
    }
}
