/*
 * Provides a hidden host object created on first access, and a serializable callback that sends a
 * named message to a target's GameObject.
 */
using UnityEngine;
using System;

namespace I2.Loc
{
    public class CoroutineManager : MonoBehaviour
    {
        static CoroutineManager mInstance;
        public static CoroutineManager pInstance
        {
            get
            {
                if (mInstance == null)
                {
                    GameObject pGO = new GameObject("GoogleTranslation");
                    // Hidden and not saved with the scene, so it leaves no trace in the hierarchy
                    // or scene files.
                    pGO.hideFlags = HideFlags.HideAndDontSave;
                    mInstance = pGO.AddComponent<CoroutineManager>();
                }
                return mInstance;
            }
        }
    }

    [Serializable]
    public class EventCallback
    {
        public MonoBehaviour Target;
        public string MethodName = string.Empty;

        public void Execute( UnityEngine.Object Sender=null)
        {
            // Sends only when a target and method name are set and the game is playing;
            // SendMessage reaches every component on Target's GameObject, not only Target, and a
            // missing receiver is ignored.
            if (HasCallback() && Application.isPlaying)
                Target.gameObject.SendMessage( MethodName, Sender, SendMessageOptions.DontRequireReceiver);
        }

        public bool HasCallback ()
        {
            // An empty or null method name counts as no callback, matching the string.Empty
            // default.
            return (Target!=null && !string.IsNullOrEmpty(MethodName));
        }

    }
}
