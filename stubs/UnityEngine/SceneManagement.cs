// Stands in for the Unity engine's scenes; none are written, so a loaded scene holds nothing.
namespace UnityEngine.SceneManagement
{
    public record struct Scene(int buildIndex);

    public static class SceneManager
    {
        internal static int index;
        public static Scene GetActiveScene() => new(index);
        public static void LoadScene(int sceneBuildIndex) => Engine.load = sceneBuildIndex;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
    }
}
