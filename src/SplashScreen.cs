/*
 * Splash view that downloads a remote image, stores it under the persistent data path, fades it in
 * and out, then loads the Loading view. Show starts this sequence, and showingDone turns true when
 * the LoadView callback runs.
 */
using DG.Tweening;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreen : View
{
    [SerializeField] Image pelletiaLogo;

    bool isDownloadedLogoCorrectly = false;
    public bool showingDone = false;

    IEnumerator FadeInOutSplashScreen()
    {
        string url = AppConfig.Instance.remoteSplashScreenURL;
        string dir = string.Format("{0}/SplashScreen", Application.persistentDataPath);

        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        string localSavePath = string.Format("{0}/SplashScreen/SplashScreen.png", Application.persistentDataPath);

        WWW www = new WWW(url);
        yield return www;

        // After a failed download the file is not rewritten, so an image saved by an earlier run
        // is still shown; with no file at all the fade is skipped.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            isDownloadedLogoCorrectly = false;
        }
        else
        {
            isDownloadedLogoCorrectly = true;
            File.WriteAllBytes(localSavePath, www.bytes);
        }

        if (File.Exists(localSavePath))
        {
            DOTween.Init();
            // The 2 by 2 texture is a placeholder; LoadImage resizes it to the decoded image.
            var splashImage = new Texture2D(2, 2);
            splashImage.LoadImage(File.ReadAllBytes(localSavePath));
            pelletiaLogo.sprite = Sprite.Create(splashImage, new Rect(0, 0, splashImage.width, splashImage.height), new Vector2(0.5f, 0.5f), 100.0f);

            // Fades in over 0.25 seconds, holds for 1.5 and fades out over 1, about 2.75 seconds
            // in all.
            yield return pelletiaLogo.DOFade(1f, .25f).WaitForCompletion();
            yield return new WaitForSeconds(1.5f);
            yield return pelletiaLogo.DOFade(0f, 1f).WaitForCompletion();
        }

        CanvasManager.CanvasBackground.gameObject.SetActive(true);
        CanvasManager.LoadView(Views.Loading, x =>
        {
            showingDone = true;
        });
    }

    public override void Show()
    {
        base.Show();
        CanvasManager.HideTopCorner();
        StartCoroutine(FadeInOutSplashScreen());
    }

    public override void Hide()
    {
        base.Hide();
    }
}
