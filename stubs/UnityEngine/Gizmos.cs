// Stand-in for the Unity engine's Gizmos: editor drawing aids. A player never draws them, so they
// keep their state and draw nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
