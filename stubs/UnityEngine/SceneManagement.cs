// Stand-in for Unity's UnityEngine.SceneManagement (not Unity's code). There are no scene files: loading
// a scene destroys every object not kept by DontDestroyOnLoad, then raises EngineHost.SceneLoading and
// sceneLoaded, where a host creates the scene's objects.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        internal Scene(int buildIndex)
        {
            this.buildIndex = buildIndex;
        }

        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        private static Scene _active = new Scene(0);
        private static int _pendingLoad = -1;
        private static readonly List<AsyncOperation> Loading = new List<AsyncOperation>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return _active;
        }

        // As in Unity, the switch happens at the end of the current frame, not during the call.
        public static void LoadScene(int sceneBuildIndex)
        {
            _pendingLoad = sceneBuildIndex;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation();
            op.sceneBuildIndex = sceneBuildIndex;
            Loading.Add(op);
            return op;
        }

        // Called at the end of every frame: a pending LoadScene happens; async loads advance one step
        // (0.45, then 0.9, then, once allowed, the switch).
        internal static void EndOfFrame()
        {
            if (_pendingLoad >= 0)
            {
                int index = _pendingLoad;
                _pendingLoad = -1;
                Load(index);
            }
            foreach (AsyncOperation op in Loading.ToArray())
            {
                if (op.progress < 0.9f)
                {
                    op.progress = op.progress < 0.45f ? 0.45f : 0.9f;
                }
                else if (op.allowSceneActivation)
                {
                    Loading.Remove(op);
                    Load(op.sceneBuildIndex);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        private static void Load(int buildIndex)
        {
            World.DestroySceneObjects();
            _active = new Scene(buildIndex);
            EngineHost.RaiseSceneLoading(buildIndex);
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            _active = new Scene(0);
            _pendingLoad = -1;
            Loading.Clear();
        }
    }
}
