/*
 * Runs coroutines for code that has no MonoBehaviour of its own. Start creates one hidden, unsaved
 * host GameObject on first use, keeps it across scene loads in play mode, and starts every
 * coroutine on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace I2
{
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager mInstance;
        public static Coroutine Start (IEnumerator coroutine)
        {
            if (mInstance == null)
            {
                GameObject pGO = new GameObject("_Coroutiner");
                pGO.hideFlags = HideFlags.HideAndDontSave;
                mInstance = pGO.AddComponent<CoroutineManager>();
                // DontDestroyOnLoad works only in play mode, hence the check.
                if (Application.isPlaying)
                    DontDestroyOnLoad(pGO);
            }
            return mInstance.StartCoroutine( coroutine );
        }
    }
}
