/*
 * Shows the preview screenshot of the last recording and offers play, save and discard. Saving
 * goes through NativePermissionChecker; once permission holds, it asks VideoRecorderController to
 * save, shows the "VideoSaved" message for 1.5 s and closes. Closing discards the clip.
 * isPlayingPreview blocks saving, closing and replaying while the full-screen player is being
 * started.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Handheld = UnityEngine.Handheld;
using FullScreenMovieControlMode = UnityEngine.FullScreenMovieControlMode;
using FullScreenMovieScalingMode = UnityEngine.FullScreenMovieScalingMode;
using System.IO;

public class VideoResultsPopup : PopupView 
{
    [SerializeField]
    Vuetton saveVideoButton;

    [SerializeField]
    Vuetton closeButton;

    [SerializeField]
    Vuetton playVideoButton;
    
    [SerializeField]
    Image videoPreview;

    public bool isPlayingPreview = false;

    void Start()
    {
        saveVideoButton.OnPointerClickAction = () => 
        {
            // SaveVideo is passed as a callback to the permission check rather than being called
            // directly.
            NativePermissionChecker.instance.CameraRollCheck (SaveVideo);
        };

        closeButton.OnPointerClickAction = () => 
        {
            if (isPlayingPreview)
            {
                return;
            }

            VideoRecorder.VideoRecorderController.Instance.DeleteVideo();
            Close(); 
        };

        playVideoButton.OnPointerClickAction = () => 
        {
            StartVideo();
        };
    }

    void SaveVideo()
    {
        if (isPlayingPreview)
        {
            return;
        }

        // The save button is disabled at once so repeated taps cannot save twice, and it is
        // re-enabled only when permission is missing.
        saveVideoButton.GetComponent<Button>().interactable = false;

        if (NativePermissionChecker.instance.hasCameraRollPermission)
        {
            VideoRecorder.VideoRecorderController.Instance.SaveVideo();
            StartCoroutine (ShowPromptVideoSaved ());
        }
        else
        {
            saveVideoButton.GetComponent<Button>().interactable = true;
        }
    }

    IEnumerator ShowPromptVideoSaved()
    {
        CanvasManager.PopupHolder.ShowMessage (Localization.GetText("VideoSaved"));
        yield return new WaitForSeconds (1.5f);
        CanvasManager.PopupHolder.CloseMessage ();
        Close ();
    }

    public override void Show (System.Action<PopupView> onShown)
    {
        base.Show (onShown);

        // The 2×2 size is a placeholder: LoadImage resizes the texture to the decoded image, and
        // the sprite then covers the whole texture with a centred pivot.
        Texture2D t = new Texture2D(2, 2);
        string path =  string.Format("{0}{1}", Application.persistentDataPath, VideoRecorder.VideoRecorderController.PreviewPath);
        // Drops the leading slash, so "/Movies/vidPreview.png" becomes "Movies/vidPreview.png".
        // The result is only logged.
        string imgName = VideoRecorder.VideoRecorderController.PreviewPath.Remove(0, 1);
        Debug.LogError("ImgName: " + imgName);
        Debug.LogError("ImagePath: " + path);

        // File.ReadAllBytes throws if the preview file is absent, so the screenshot must exist
        // before the popup is shown.
        var bytes = File.ReadAllBytes(path);
        Debug.LogError("Bytes: " + bytes.Length);

        t.LoadImage(bytes);
        videoPreview.sprite = Sprite.Create(t, new Rect(0.0f, 0.0f, t.width, t.height), new Vector2(0.5f, 0.5f));
    }

    public void StartVideo()
    {
        if (isPlayingPreview)
        {
            return;
        }

		// For a VideoName of "VideoA" and a VideoExt of ".mp4", this gives persistentDataPath +
		// "/Movies/VideoA.mp4", the same file the recorder deletes on save or discard.
		string finalPathWithExtension = string.Format("{0}/Movies/{1}{2}", Application.persistentDataPath, VideoRecorder.VideoRecorderController.VideoName, VideoRecorder.VideoRecorderController.VideoExt);

        StartCoroutine (PlayStreamingVideo (finalPathWithExtension));
    }
      
    IEnumerator PlayStreamingVideo(string url)
    {
        isPlayingPreview = true;
		// In portrait the movie fills the screen and may be cropped; in landscape the whole frame
		// fits with letterboxing.
		if(Director.LastScreenOrientation == ScreenOrientation.Portrait || Director.LastScreenOrientation == ScreenOrientation.PortraitUpsideDown) {
			Handheld.PlayFullScreenMovie(url, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFill);
		} else {
			Handheld.PlayFullScreenMovie(url, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
		}
       
        // The flag stays set for two frames plus two seconds after the player is launched, and
        // during that window the buttons ignore taps.
        yield return new WaitForEndOfFrame (); 
        yield return new WaitForEndOfFrame ();
        yield return new WaitForSeconds (2f);
        isPlayingPreview = false;
    }
      
}
