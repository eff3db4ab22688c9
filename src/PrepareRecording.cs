/*
 * Switches between the AR camera and a separate recording camera. PrepareRecord hides the AR
 * camera and its video background, refreshes the active models and shows the recording camera and
 * canvas. ReturnToAR reverses these steps. The latest marker from ARMarkerFound events is kept in
 * arMarker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PrepareRecording : MonoBehaviour {
    [SerializeField] private GameObject recordCanvas;
    [SerializeField] private GameObject prepareRecordButton;
    [SerializeField] private GameObject recordCamera;
    [SerializeField] private ConfigRecordCamera recordCameraConfig;

    private ARMarker arMarker;
    private GameObject ortographicCameraGO;

    /// <summary>
    /// Two fixed offsets, one for a single model and one for two.
    /// </summary>
    private Vector3 CameraPositionSingleModel = new Vector3(0f, 0.4f, 0.15f);
    private Vector3 CameraPositionTwoModels = new Vector3(-0.15f, 0.4f, 0.15f);

    public void Start() {
        GameEventManager.OnGameEvent += this.HandleOnGameEvent;
    }

    private void OnDestroy() {
        GameEventManager.OnGameEvent -= this.HandleOnGameEvent;
    }

    private void HandleOnGameEvent(GameEvent e) {
        if(e.Type == GameEventType.ARMarkerFound) {
            this.arMarker = e.Context as ARMarker;
        }
    }

    public void PrepareRecord() {
        
        // The video background is searched only once. Later calls hide the found object again.
        if(this.ortographicCameraGO == null) {
            StartCoroutine(this.GetARVideoBackground());
        } else {
            this.ortographicCameraGO.SetActive(false);
        }
        
        Director.ARCamera.gameObject.SetActive(false);

        var colorModels = new List<ColorModel>(FindObjectsOfType<ColorModel>());
        for (int i = 0; i < colorModels.Count; i++) {
            // Each active model is turned off and on again, which re-runs its disable and enable
            // handling. Inactive models are left alone.
            if (colorModels[i].gameObject.activeSelf) {
                colorModels[i].gameObject.SetActive(false);
                colorModels[i].gameObject.SetActive(true);
            }
        }

        recordCamera.SetActive(true);
        recordCameraConfig.ConfigCamera();

        recordCanvas.SetActive(true);
        prepareRecordButton.SetActive(false);
    }

    public void ReturnToAR() {
        recordCamera.SetActive(false);
        recordCameraConfig.resetVideoTransform();

        Director.ARCamera.gameObject.SetActive(true);
        
        if(this.ortographicCameraGO != null) {
            this.ortographicCameraGO.SetActive(true);
        }
        
        recordCanvas.SetActive(false);
        prepareRecordButton.SetActive(true);
    }
    
    private IEnumerator GetARVideoBackground() {
        this.ortographicCameraGO = GameObject.Find("Video background");
        // Polls every 0.2 s until an object named "Video background" exists, then hides it. The
        // reference is kept so later calls skip the search.
        while(this.ortographicCameraGO == null) {
            yield return new WaitForSeconds(0.2f);
            this.ortographicCameraGO = GameObject.Find("Video background");
        }
        this.ortographicCameraGO.SetActive(false);
        yield return null;
    }
}
