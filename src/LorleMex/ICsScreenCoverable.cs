/*
 * Offers a parameterless delegate and an interface that both answer whether the screen is being
 * covered.
 */
namespace LorleMex
{
    public delegate bool CheckScreenCoveringFunction();

    public interface ICsScreenCoverable {
        bool IsScreenCovering ();
    }
}
