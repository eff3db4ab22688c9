/*
 * Debug harness that starts Director with AR enabled, subscribes to game events and picks up the
 * TargetExtractor on the same object.
 */
using UnityEngine;

 public class DebuggingTargetExtractor : MonoBehaviour {
     public ColorModel colorModel;
     public MeshRenderer meshRenderer;
     public TargetExtractor targetExtractor;
     public ARMarker marker;
     public float updateFreq = 1;
  
     // Use this for initialization
     void Start () {
         Director.Initialize();
         Director.ToggleAR(true);

         GameEventManager.OnGameEvent +=  Director_GameEvents_OnGameEvent;
         // Replaces any extractor assigned in the inspector.
         targetExtractor = GetComponent<TargetExtractor>();
     }

     void OnDestroy()
     {
         GameEventManager.OnGameEvent -= Director_GameEvents_OnGameEvent;
     }

     private void Director_GameEvents_OnGameEvent(GameEvent e)
     {
     }
 }
