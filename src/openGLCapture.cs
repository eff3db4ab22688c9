/*
 * Records a camera's output to a video file through a native Android capture object reached with
 * JNI. The constructor gets the current Unity activity and the capture singleton. InitCapture
 * sends the camera into a RenderTexture and sets up the encoder, and StartCapture begins a file
 * and a stopwatch. PostFrame runs once per rendered frame: it hands the texture to the encoder at
 * most frameRate times a second and stops itself at the time limit. StopCapture and CancelCapture
 * clear hasInit, so InitCapture must run again before the next recording.
 */
using System;
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class openGLCapture
{
    private Camera captureCamera;
    private RenderTexture renderTexture;
    private AndroidJavaObject unityActivity;
    private AndroidJavaObject captureObject;
    private Stopwatch stopWatch;
    private int maxVideoLength;
    /// <summary>
    /// Milliseconds left before the next frame may be sent; it drops below zero between refills.
    /// </summary>
    private float frameTracker;
    /// <summary>
    /// Set by InitCapture and cleared by StopCapture and CancelCapture; every public method except
    /// RemoveLastCapture and ExportVideoFile returns early while it is false.
    /// </summary>
    private bool hasInit;
    private bool canPostFrame;
    private bool paused;

    /// <summary>
    /// Frames per second sent to the encoder; PostFrame also derives the spacing between posted
    /// frames from it.
    /// </summary>
    public int frameRate = 30;

    public int width = 1280;
    public int height = 720;

    /// <summary>
    /// Passed unchanged, with KBitRate, to the native initCapture call.
    /// </summary>
    public int iFrame = 1;
    public int KBitRate = 2000;

    public openGLCapture(Camera camera)
    {
        captureCamera = camera;
        // The using block disposes only the class handle; the activity object taken from it is
        // kept for later native calls.
        using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            unityActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        var captureClass = new AndroidJavaClass("com.moback.openGLCapture.Capture");
        captureObject = captureClass.CallStatic<AndroidJavaObject>("getInstance");
    }

    #region Exposed Methods
    public void InitCapture()
    {
        if (hasInit)
        {
            return;
        }

        // In either landscape orientation the fields are set to 720 wide and 1280 high before the
        // texture is built.
        if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            width = 720;
            height = 1280;
        }

        // The texture of the previous recording, still the camera's target, is freed first.
        if (captureCamera.targetTexture != null)
        {
            UnityEngine.Object.Destroy(captureCamera.targetTexture);
        }
        renderTexture = new RenderTexture(width, height, 24);
        renderTexture.Create();
        // From here the camera draws into this texture instead of the screen, and this texture is
        // what PostFrame sends.
        captureCamera.targetTexture = renderTexture;

        object[] parameters = new object[] { unityActivity, renderTexture.width, renderTexture.height, frameRate, iFrame, KBitRate };
        ClearPreviousGlErrors();
        // The returned bool is ignored, so hasInit becomes true even if the native side reports
        // failure.
        captureObject.Call<bool>("initCapture", parameters);
        hasInit = true;
    }

    public void StartCapture(int maxLength, string fileName, bool useAudio)
    {
        if (!hasInit)
        {
            return;
        }

        maxVideoLength = maxLength;
        // The first PostFrame after this sends nothing and only primes frameTracker.
        canPostFrame = false;
        object[] parameters = new object[] { fileName, useAudio };
        captureObject.Call<bool>("startCapture", parameters);
        // A new stopwatch for each recording, so the length limit counts from this call.
        stopWatch = new Stopwatch();
        stopWatch.Start();
    }

    public void RemoveLastCapture()
    {
        captureObject.Call<bool>("removeLastCapture");
    }

    /// <summary>
    /// Clears the same state as StopCapture, but asks the native side to cancel the file instead of
    /// finishing it.
    /// </summary>
    public void CancelCapture()
    {
        if (!hasInit)
        {
            return;
        }
        frameTracker = 0f;

        hasInit = false;
        paused = false;
        canPostFrame = true;
        if (stopWatch != null)
        {
            stopWatch.Stop();
        }
        stopWatch = null;

        captureObject.Call<bool>("cancelCapture");
    }

    public void StopCapture()
    {
        if (!hasInit)
        {
            return;
        }

        frameTracker = 0f;


        hasInit = false;
        paused = false;
        canPostFrame = true;
        if (stopWatch != null)
        {
            stopWatch.Stop();
        }
        stopWatch = null;

        captureObject.Call<bool>("stopCapture");
    }

    /// <summary>
    /// StartCapture must have run first, because the stopwatch is used without a null check;
    /// stopping it means paused time does not count toward the length limit.
    /// </summary>
    public void PauseCapture(bool pause)
    {
        if (!hasInit)
        {
            return;
        }

        paused = pause;
        if (pause)
        {
            stopWatch.Stop();
        }
        else
        {
            stopWatch.Start();
        }
    }

    /// <summary>
    /// Checks only the native object, so it still works after StopCapture has cleared hasInit; it
    /// prepares export with the activity, then passes the file name to moveVideoToCameraRoll.
    /// </summary>
    public void ExportVideoFile(string fileName)
    {
        if (captureObject == null)
        {
            return;
        }

        object[] parameters = new object[] { unityActivity };
        captureObject.Call<bool>("initExport", parameters);

        parameters = new object[] { fileName };
        captureObject.Call<bool>("moveVideoToCameraRoll", parameters);
    }

    public void PostFrame()
    {
        if (!hasInit || paused)
        {
            return;
        }

        //if we're past our max video length, stop
        if (stopWatch != null && stopWatch.ElapsedMilliseconds > maxVideoLength * 1000)
        {
            StopCapture();
            return;
        }

        if (canPostFrame)
        {
            canPostFrame = false;
                  // Sends the texture's native handle, cast to a 32-bit int, for the native
                  // encoder to read.
                  captureObject.Call<bool>("postFrame", renderTexture.GetNativeTexturePtr().ToInt32());
        }

        // Example at 30 fps with a 60 fps render loop: each call takes about 16.7 ms off the
        // budget, and each time it reaches zero it is refilled by 33.3 ms, so about every second
        // call sends a frame, giving roughly 30 a second.
        frameTracker -= Time.unscaledDeltaTime * 1000;
        if (frameTracker <= 0)
        {
            // Adding instead of assigning carries any overshoot forward, which keeps the average
            // rate at frameRate.
            frameTracker += (1000f / frameRate);
            canPostFrame = true;
        }
    }

    /// <summary>
    /// Calls clearEglErrors over and over until one call completes without throwing, logging each
    /// exception along the way.
    /// </summary>
    private void ClearPreviousGlErrors()
    {
        Exception err;
        do
        {
            err = null;
            try
            {
                captureObject.Call("clearEglErrors");
            }
            catch (Exception e)
            {
                err = e;
                Debug.LogException(e);
            }
        } while (err != null);
    }
    #endregion
}
