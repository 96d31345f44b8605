// Stand-in for the Unity engine's immediate-mode GUI: nothing is drawn; a button answers true in
// the frame the finger is released inside it (GUI coordinates: origin top left).
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            Vector3 p = Input.mousePosition;
            return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(p.x, Screen.height - p.y));
        }
    }
}
