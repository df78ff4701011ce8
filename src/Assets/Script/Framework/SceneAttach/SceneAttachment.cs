using System.Collections;
using UnityEngine;

namespace Assets.Script.Framework.SceneAttach
{
    /// <summary>
    /// Runs coroutines for plain classes on a hidden behaviour kept across scene loads.
    /// </summary>
    public static class SceneAttachment
    {
        private static MonoBehaviour _runner;

        // Unity adds no bare MonoBehaviour, so the coroutines run on this empty subclass.
        private class Runner : MonoBehaviour
        {
        }

        public static Coroutine AttachCoroutine(IEnumerator routine)
        {
            if (_runner == null)
            {
                GameObject holder = new GameObject("_SceneAttachment");
                Object.DontDestroyOnLoad(holder);
                _runner = holder.AddComponent<Runner>();
            }
            return _runner.StartCoroutine(routine);
        }
    }
}
