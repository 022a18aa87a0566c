// Stand-in for UnityEngine.SceneManagement and AsyncOperation (Unity engine): scenes are what the host registered with EngineHost.RegisterScene.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool done;
        Action<AsyncOperation> onCompleted;

        public bool isDone => done;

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
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => EngineHost.LoadScene(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => EngineHost.LoadScene(sceneBuildIndex);
        public static Scene GetActiveScene() => EngineHost.activeScene;
    }
}
