/*
 * The first call creates one host object that is kept across scene loads. LoadScene runs an async
 * load on that host, and calls made while IsLoading is set are dropped, not queued.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace NowhereProphet
{
    // Loads a scene in the background while the loading screen is up; it lives across scene loads.
    public class LoadingScreenController : MonoBehaviour
    {
        private static LoadingScreenController instance;

        public static bool IsLoading { get; private set; }

        public static void LoadScene(int scene)
        {
            if (IsLoading)
                return;

            if (instance == null)
            {
                GameObject go = new GameObject("LoadingScreen");
                // The host must survive the scene change it starts; otherwise its coroutine would
                // end with the old scene.
                DontDestroyOnLoad(go);
                instance = go.AddComponent<LoadingScreenController>();
            }

            instance.StartCoroutine(instance.DoLoadScene(scene));
        }

        private IEnumerator DoLoadScene(int scene)
        {
            // StartCoroutine runs this line at once, so IsLoading is already true when LoadScene
            // returns.
            IsLoading = true;

            AsyncOperation operation = SceneManager.LoadSceneAsync(scene);
            while (!operation.isDone)
                yield return null;

            IsLoading = false;
        }
    }
}
