// Stand-in for the Unity engine's scene loading: loading scene 0 builds the scene anew at the end of
// the frame, through the loader the start program registers.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Host.reloadRequested = true; }
    }
}
