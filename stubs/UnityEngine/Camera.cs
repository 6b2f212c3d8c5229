// Stand-in for the Unity engine's Camera: the scene's first camera is the main one; its aspect is
// the screen's, and screen points map to the world unchanged (the UI is drawn 1:1).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        public float orthographicSize { get; set; } = 5f;

        public float aspect { get { return Screen.width / (float)Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }
}
