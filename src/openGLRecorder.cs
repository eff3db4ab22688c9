/*
 * Records this camera to a file named Video. StartCapture builds a new capture object limited to
 * 20 seconds with audio, OnPostRender feeds it each rendered frame, and StopCapture finishes the
 * file and exports it.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class openGLRecorder : MonoBehaviour
{
    [SerializeField]
    private Camera recordCamera;
    private openGLCapture capturer;
    private bool isRecording;
    private string fileName = "Video";

    void Start()
    {
    }

    public void StartCapture()
    {
        if (!isRecording && recordCamera != null)
        {
            try
            {
                capturer = new openGLCapture(recordCamera);
                capturer.InitCapture();
                capturer.StartCapture(20, fileName, true);
                isRecording = true;
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error starting capture: " + e);
            }
        }
    }

    public void StopCapture()
    {
        if (capturer != null && isRecording)
        {
            capturer.StopCapture();
            // If the capture already stopped itself at the 20-second limit, the StopCapture call
            // above returns at once and the export still runs.
            capturer.ExportVideoFile(fileName);
            capturer = null;
            isRecording = false;
        }
    }

    public void OnPostRender()
    {
        if (isRecording && capturer != null)
        {
            capturer.PostFrame();
        }
    }
}
