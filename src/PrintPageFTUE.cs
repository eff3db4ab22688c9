/*
 * Shows preview pages and lets each one be printed. For every image slot it starts two downloads
 * named after the image, a minimap and a high-quality copy, and skips either one if it is already
 * cached under persistentDataPath/Pages. When every minimap is on disk, the spinner hides and all
 * previews load from file. Each high-quality download enables its own print button. images and
 * printButtons are paired by index, so printButtons needs at least as many entries as images.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class PrintPageFTUE : MonoBehaviour {

    [SerializeField] private Transform spinner;
    [SerializeField] private List<Image> images;
    [SerializeField] private List<Button> printButtons;
    /// <summary>
    /// One flag per image slot, set when that slot's minimap is on disk.
    /// </summary>
    private bool[] minimapsDownloaded;

    private string minimapPagesDir;
    private string highQualityPagesDir;

    /// <summary>
    /// Fixed in Start and used as a path segment in the download URLs.
    /// </summary>
    private string bookId; 

    private void Start()
    {
        bookId = "zombies";
        minimapsDownloaded = new bool[images.Count];

        for (var i = 0; i < images.Count; i++) {
            var filename = images[i].name + ".jpeg";
            minimapsDownloaded[i] = false;
            printButtons[i].interactable = false;
            // filename is declared inside the loop, so each button prints its own page. All
            // buttons are disabled while the print call runs and are then re-enabled by
            // TogglePrintButtons.
            printButtons[i].onClick.AddListener(() => {
                TogglePrintButtons(false);
                PrinterManager.PrintImage(Path.Combine(highQualityPagesDir, filename));
                TogglePrintButtons(true);
            });

            DownloadImage(filename, i);
        }
    }

    private void Update()
    {
        if (spinner != null && spinner.gameObject.activeInHierarchy) {
            // Turns the spinner at 200 degrees per second of frame time.
            spinner.Rotate(Vector3.back, Time.deltaTime * 200);
        }
    }

    private void DownloadImage(string filename, int index) {
        var pagesDir = Path.Combine(Application.persistentDataPath, "Pages");
        if (!Directory.Exists(pagesDir)) {
            Directory.CreateDirectory(pagesDir);
        }

        // Both directory fields get the same values on every call, and the download callbacks and
        // print buttons read them later.
        minimapPagesDir = Path.Combine(pagesDir, "Minimaps");
        highQualityPagesDir = Path.Combine(pagesDir, "HQ");

        // Each finished minimap sets its flag. Only the callback that finds every flag set hides
        // the spinner and shows the previews.
        StartCoroutine(Download(minimapPagesDir, filename, () => {
            minimapsDownloaded[index] = true;
            for (var i = 0; i < images.Count; i++) {
                if (!minimapsDownloaded[i]) {
                    return;
                }
            }

            spinner.gameObject.SetActive(false);
            ShowPreviews();
        }));
        StartCoroutine(Download(highQualityPagesDir, filename, () => {
            printButtons[index].interactable = true;
        }));
    }

    private IEnumerator Download(string directory, string filename, System.Action onDownloadFinished) {
        var fullPathToFile = Path.Combine(directory, filename);
        if (!File.Exists(fullPathToFile)) {
            // The folder is chosen by whether the directory contains HQ. For example, .../Pages/HQ
            // with page1.jpeg gives BookImagesURL/HQ/zombies/page1.jpeg.
            var url = directory.Contains("HQ") ? 
                $"{Director.BookImagesURL}/HQ/{bookId}/{filename}" :
                $"{Director.BookImagesURL}/Minimaps/{bookId}/{filename}";
            WWW www = new WWW(url);
            yield return www;

            // On a failed request the callback is never invoked, so that slot's print button stays
            // disabled or the spinner keeps turning.
            if (!string.IsNullOrEmpty(www.error)) {
                Debug.LogErrorFormat("Error downloading image {0}: {1}", www.error, url);
                yield break;
            }

            if (!Directory.Exists(directory)) {
                Directory.CreateDirectory(directory);
            }

            // Saves the downloaded texture as PNG bytes under the requested name, and ShowPreviews
            // reads it back with LoadImage.
            File.WriteAllBytes(Path.Combine(directory, filename), www.texture.EncodeToPNG());
            www.Dispose();
            www = null;

            yield return new WaitForSeconds(0.5f);
        }

        // Reached at once when the file is already cached, so a cached page reports finished
        // without any network call or delay.
        onDownloadFinished?.Invoke();
    }

    private void ShowPreviews() {
        for (var i = 0; i < images.Count; i++) {
            var filename = images[i].name + ".jpeg";
            // The 1x1 size is only a placeholder, because LoadImage resizes the texture to the
            // decoded image.
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(File.ReadAllBytes(Path.Combine(minimapPagesDir, filename)));

            Rect rec = new Rect(0, 0, tex.width, tex.height);
            // Uses a centred pivot and 100 pixels per unit over the full texture.
            Sprite spriteToUse = Sprite.Create(tex, rec, new Vector2(0.5f, 0.5f), 100);

            images[i].sprite = spriteToUse;
            images[i].color = Color.white;
        }
    }

    private void TogglePrintButtons(bool interactable) {
        foreach (var button in printButtons) {
            // A button turns on only once its page's high-quality file is on disk.
            button.interactable = interactable && File.Exists(Path.Combine(highQualityPagesDir, images[printButtons.IndexOf(button)].name + ".jpeg"));
        }
    }
}
