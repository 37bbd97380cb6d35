// Stand-in for Unity's UnityEngine.SceneManagement: not Unity, only the members that src/ calls,
// behaving as Unity does where the scripts rely on it (see README.md).
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneState state;

        public string name => state?.name;
        public int buildIndex => state?.buildIndex ?? -1;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { state = Engine.active };

        public static Scene GetSceneAt(int index) => new Scene { state = Engine.scenes[index] };

        /// <summary>
        /// The scene is listed at once, not loaded, and loads on the next frame.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Engine.Queue(Engine.buildList.FindIndex(s => s.name == sceneName));
            return new AsyncOperation();
        }

        /// <summary>
        /// False for a scene that is not loaded yet.
        /// </summary>
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.state is not { loaded: true }) return false;
            Engine.active = scene.state;
            return true;
        }

        /// <summary>
        /// The scene's objects go at the end of the frame; the last loaded scene is not unloaded.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            SceneState s = Engine.scenes.FirstOrDefault(x => x.buildIndex == sceneBuildIndex && x.loaded);
            return s != null && Engine.Unload(s) ? new AsyncOperation() : null;
        }
    }
}
