/*
 * Coordinates a recording session across scenes. It keeps one persistent instance, clears leftover
 * files from persistentDataPath/Movies at start, and forwards start, stop, save and delete to the
 * AndroidRecorder on the object tagged RecordCamera. Around a recording it pauses gyroscope
 * monitoring and auto-rotation and restores them afterwards, and it captures a screenshot used as
 * the clip's preview. Static properties expose the current video name, extension and preview path
 * to the panel and the results popup, so Start must have run before they are read.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

namespace VideoRecorder
{
    public class VideoRecorderController : MonoBehaviour
    {
        public static VideoRecorderController Instance { get; protected set; }

        IRecorder recorder;

        #region Recorder info
        /// <summary>
        /// This reads through Instance, so it throws a NullReferenceException before the
        /// singleton's Start has run.
        /// </summary>
        public static bool IsRecording { get { return Instance.recorder.IsRecording; } }
		/// <summary>
		/// Fixed at 30 and used as the countdown length by the recording panel, separate from the
		/// recorder's own MaxVideoLength.
		/// </summary>
		public static int MaxVideoLength { get { return 30; } }

        Sprite videoPreview;
        /// <summary>
        /// Preview from last recorded video.
        /// </summary>
        public static Sprite VideoPreview { get { return Instance.videoPreview; } }

        public static string VideoName { get; protected set; }
        public static string VideoExt { get; protected set; }
        public static string PreviewPath { get; protected set; }

        public static bool IsRecordingInWP { get; protected set; }
        #endregion


        void Start()
        {
            // Singleton
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(this);
            }
            else
            {
                // A duplicate destroys itself at once and returns before touching files or the
                // recorder, so only the first instance does setup.
                DestroyImmediate(gameObject);
                return;
            }
            // Every file in the Movies folder is deleted, so nothing recorded in an earlier
            // session survives a restart.
            DeleteExistingTempFilesOnStart ();
            recorder = GameObject.FindGameObjectWithTag("RecordCamera").GetComponent<AndroidRecorder>();

            VideoExt = ".mp4";

			if(!Directory.Exists(Application.persistentDataPath + "/Movies"))
			{
				Directory.CreateDirectory(Application.persistentDataPath+ "/Movies");
			}
			// This path is relative; callers prepend persistentDataPath themselves.
			PreviewPath = "/Movies/vidPreview.png";
        }

		private void DeletePreviewImage()
		{
            string path = string.Format("{0}{1}", Application.persistentDataPath, PreviewPath);
			if(File.Exists(path)) {
				File.Delete(path);
			}

            System.GC.Collect();
            Resources.UnloadUnusedAssets();
		}

		private void DeleteExistingTempFilesOnStart() {
			string path = string.Format("{0}/Movies", Application.persistentDataPath);
			if(Directory.Exists(path)) {
				string[] files = Directory.GetFiles(path);
				foreach (string file in files)
				{
					File.Delete(file);
				}
			}
		}
        /// <summary>
        /// Start recording and automaticaly stop it, when it pass MaxVideoLength.
        /// </summary>
        public void StartRecording()
        {
            PlayScreen playScreen = CanvasManager.GetView (Views.Play) as PlayScreen;
            playScreen.BottomPanel.HideAddElementMenu (false);
            Director.GyroscopeManager.StopMonitor();
            Director.ToggleAutoRotation(false, 0f);
            // The timestamp has one-second resolution (year, month, day, hour, minute and second
            // joined by dashes), so two starts in the same second would share a file name.
            VideoName = "Video" + System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
            // Init runs before every recording, so the camera configuration and MaxVideoLength are
            // reapplied each time.
            recorder.Init();
            Instance.recorder.StartRecording(VideoName);

            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Stop recording.
        /// </summary>
        public void StopRecording()
        {
            Instance.recorder.StopRecording();
            Director.ToggleAutoRotation(true, 0f);
            // Gyroscope monitoring resumes only when the AR background has no sprite.
            if (ARCanvas.Instance.Background.sprite == null)
            {
                Director.GyroscopeManager.StartMonitor(Director.ARCamera.transform, 45f, 1f);
            }
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        public IEnumerator SaveVideoPreview(System.Action onPreviewSaved = null)
        {
            // Application.CaptureScreenshot writes at the end of the frame, so the background and
            // top bar are hidden just before it to keep them out of the preview. They come back,
            // and onPreviewSaved runs, when the fade transition completes.
            CanvasManager.CanvasBackground.gameObject.SetActive(false);
            CanvasManager.TopBarPanel.gameObject.SetActive(false);
            CanvasManager.PopupHolder.ClosePopup();

            string imgPath = PreviewPath;
            Debug.LogError("Imagepath: ____ " + imgPath);
            Application.CaptureScreenshot(imgPath);

            CanvasManager.FadeInSceneTransition(1, 0.5f, null, null, ()=> 
                { 
                    CanvasManager.CanvasBackground.gameObject.SetActive(true);
                    CanvasManager.TopBarPanel.gameObject.SetActive(true);
                    if (onPreviewSaved != null)
                    {
                        onPreviewSaved.Invoke();
                    }
                }); 
            yield return null;
        }

        private IEnumerator ScreenshotEncode(string pathToSaveImage)
        {
            yield return new WaitForEndOfFrame ();//waiting end of frame solved 1st black frame preview.
            Texture2D texture = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);

            texture.ReadPixels (new Rect (0.0f, 0.0f, Screen.width, Screen.height), 0, 0);
            texture.Apply ();
            yield return 0;

            byte[] bytes = texture.EncodeToPNG ();
            File.WriteAllBytes (pathToSaveImage, bytes);
            DestroyObject (texture);

            System.GC.Collect();
            Resources.UnloadUnusedAssets();

        }
        /// <summary>
        /// Save last recorded video.
        /// </summary>
        public void SaveVideo()
        {
            recorder.SaveRecord();
			// The clip is handed to the recorder first and the preview image is removed
			// afterwards; DeleteVideo does the same two steps in the reverse order.
			DeletePreviewImage();
        }

        /// <summary>
        /// Delete last recorded video.
        /// </summary>
        public void DeleteVideo()
        {
            DeletePreviewImage();
            recorder.DeleteRecord();
        }
    }
}
