// Stand-in for UnityEngine.SceneManagement and AsyncOperation (Unity engine): scenes are what the host registered with EngineHost.RegisterScene.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        Action<AsyncOperation> onCompleted;

        public bool isDone => done;
        public float progress => done ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add { if (done) value?.Invoke(this); else onCompleted += value; }
            remove => onCompleted -= value;
        }

        internal void Complete()
        {
            if (done) return;
            done = true;
            var c = onCompleted;
            onCompleted = null;
            c?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly int index;
        readonly string sceneName;
        internal Scene(int index, string name) { this.index = index; sceneName = name; }
        public int buildIndex => index;
        public string name => sceneName;
        public bool isLoaded => index >= 0;
        public bool IsValid() => index >= 0;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => EngineHost.LoadScene(sceneBuildIndex);
        public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => EngineHost.LoadScene(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.LoadScene(sceneName);
        public static Scene GetActiveScene() => EngineHost.activeScene;
    }
}
