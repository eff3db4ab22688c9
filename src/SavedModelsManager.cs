/*
 * Keeps a JSON manifest of the user's saved coloured models, plus one folder per model under the
 * app's persistent data path that holds its texture and thumbnail PNGs. Initialize must run first,
 * because it sets the folder and manifest paths that every other method builds on and then loads
 * the manifest into persistentData. Saving writes both PNGs before it adds the entry and rewrites
 * the manifest. Loading finds the entry and decodes its PNGs only when the cached textures are
 * missing, and they stay cached until ReleaseTextureData drops them.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class SavedModelsManager {

    public const string SAVED_MODELS_MANIFEST = "SavedModelsManifest.json";
    public const string SAVED_MODELS_DIRECTORY = "SavedModels";

    public const string THUMBNAIL_FILENAME = "thumbnail.png";
    public const string TEXTURE_FILENAME = "texture.png";
    public const string SNAPSHOT_FILENAME = "snapshot.png";

    /// <summary>
    /// Static so that code without an instance can build model folder paths; it stays null until
    /// Initialize runs.
    /// </summary>
    public static string SavedModelsPath { get; protected set; }

    /// <summary>
    /// Returns the manifest's own list rather than a copy, so changes made through it are written
    /// by the next SaveManifest.
    /// </summary>
    public List<SavedColorModelData> SavedColorModels

    {
        get { return persistentData.SavedColorModels; }
    }

    [SerializeField]
    protected string SavedModelsManifestPath;

    [Serializable]
    public class PersistentData
    {
        public List<SavedColorModelData> SavedColorModels = new List<SavedColorModelData>();
    }

    [SerializeField]
    protected PersistentData persistentData;

    public void Initialize()
    {
        // The folder path is set before the manifest path, which is combined from it, and both are
        // set before LoadManifest, which reads and writes through them.
        SavedModelsPath = Path.Combine(Application.persistentDataPath, SAVED_MODELS_DIRECTORY);
        SavedModelsManifestPath = Path.Combine(SavedModelsPath, SAVED_MODELS_MANIFEST);

        if (!Directory.Exists(SavedModelsPath))
        {
            Directory.CreateDirectory(SavedModelsPath);
        }

        LoadManifest();
    }

    /// <summary>
    /// A missing manifest file is first written by SaveManifest, from the current list or a new
    /// empty one, so the read below finds a file. An empty file is replaced the same way, and the
    /// JSON that SaveManifest returns is parsed instead. Any exception is logged and leaves
    /// persistentData as it was.
    /// </summary>
    private void LoadManifest()
    {
        try
        {
            if (!File.Exists(SavedModelsManifestPath))
            {
                SaveManifest();
            }

            string jsonString = File.ReadAllText(SavedModelsManifestPath);

            if (string.IsNullOrEmpty(jsonString))
            {
                jsonString = SaveManifest();
            }

            persistentData = JsonUtility.FromJson<PersistentData>(jsonString);
        }
        catch (Exception ex)
        {
            Debug.LogErrorFormat("Error loading SavedModelManifest. {0}: {1}", ex.GetType().Name, ex.Message);
        }
    }

    /// <summary>
    /// Writes persistentData as indented JSON, after replacing a null value with an empty record.
    /// It returns the text it wrote, or null when writing fails.
    /// </summary>
    private string SaveManifest()
    {
        try
        {
            persistentData = persistentData ?? new PersistentData();
            string parsedFile = JsonUtility.ToJson(persistentData, true);
            File.WriteAllText(SavedModelsManifestPath, parsedFile);
            return parsedFile;
        }
        catch (Exception ex)
        {
            Debug.LogErrorFormat("Error saving SavedModelManifest. {0}: {1}", ex.GetType().Name, ex.Message);
        }

        return null;
    }

    /// <summary>
    /// Finds the entry by ColorModelId but reads its PNGs from the folder named localName.
    /// SaveColorModel sets FileName, the folder name, equal to ColorModelId, so the two match for
    /// the models it creates. Ids missing from the manifest give null.
    /// </summary>
    public SavedColorModelData LoadSavedColorModelData(string localName)
    {
        SavedColorModelData data = SavedColorModels.Find(cm => cm.ColorModelId == localName);
        Debug.LogError("Local Name: "+localName);
        if (data == null)
            return null;

        float startTime = Time.time;
        string modelPath = Path.Combine(SavedModelsPath, localName);

        if (data.ExtractedTexture == null)
        {
            string texturePath = Path.Combine(modelPath, TEXTURE_FILENAME);
            byte[] bytes = File.ReadAllBytes(texturePath);
            // LoadImage replaces this texture's size and pixels with those of the decoded PNG.
            data.ExtractedTexture = new Texture2D(512, 512, TextureFormat.RGB24, false);
            data.ExtractedTexture.LoadImage(bytes);
        }

        if (data.ThumbnailTexture == null)
        {
            data.ThumbnailTexture = new Texture2D(256, 256, TextureFormat.RGB24, false);
            string pngPath = Path.Combine(modelPath, THUMBNAIL_FILENAME);
            byte[] bytes;

            // When no thumbnail file exists, the thumbnail is decoded from a PNG re-encoded from
            // the full texture.
            if (File.Exists(pngPath))
            {
                bytes = File.ReadAllBytes(pngPath);
            }
            else
            {
                bytes = data.ExtractedTexture.EncodeToPNG();
            }

            data.ThumbnailTexture.LoadImage(bytes);
        }
        
        // Collects released managed memory, then unloads textures that nothing references any
        // more.
        GC.Collect();
        Resources.UnloadUnusedAssets();
        return data;
    }

    private IEnumerator LoadTexture(string path, Action<Texture2D> result)
    {
        WWW www = new WWW(path);
        yield return www;

        result(www.texture);
    }

    /// <summary>
    /// Uses each page's BundleFilename as the saved model id and keeps the book's page order. Pages
    /// without a saved model are skipped, so the list may be empty but is never null.
    /// </summary>
    public List<SavedColorModelData> LoadSavedColorModelsDataByBook(ColorBookDefinition book)
    {
        var resultColorModels = new List<SavedColorModelData>();

        for (int i = 0; i < book.ColorPages.Count; i++)
        {
            var colorModelData = LoadSavedColorModelData(book.ColorPages[i].BundleFilename);
            if (colorModelData != null)
            {
                resultColorModels.Add(colorModelData);
            }
        }

        return resultColorModels;
    }

    public List<SavedColorModelData> LoadCurrentBookSavedModels()
    {
        // Returns null rather than an empty list when no book is current.
        if (Director.Instance.ColorBooksDatabase.CurrentColorBook == null)
        {
            return null;
        }

        return LoadSavedColorModelsDataByBook(Director.Instance.ColorBooksDatabase.CurrentColorBook);
    }

    /// <summary>
    /// Saves a color model in the user's device.
    /// </summary>
    /// <param name="localName">Name given by the user to the model</param>
    /// <param name="colorModelId">Original color model id</param>
    /// <param name="texture">Texture extracted from the colored model</param>
    /// <returns>ColorModelData generated</returns>
    public SavedColorModelData SaveColorModel(string localName, string colorModelId, Texture2D texture)
    {
        // An entry with the same colorModelId is reused, its FileName kept and its files
        // overwritten. Otherwise a new entry takes the id as both ColorModelId and folder name.
        // localName only becomes SavedName.
        SavedColorModelData data = null;
        bool modelAdded = true;

        for (int i = 0; i < persistentData.SavedColorModels.Count; i++)
        {
            if (persistentData.SavedColorModels[i].ColorModelId == colorModelId)
            {
                data = persistentData.SavedColorModels[i];
                modelAdded = false;
                Debug.LogWarningFormat("Model {0} exists. Will be overwritten", colorModelId);
                break;
            }
        }

        if (data == null)
        {
            data = new SavedColorModelData();
            data.ColorModelId = colorModelId;
            data.FileName = colorModelId;
        }
        
        data.SavedName = localName;
        data.ExtractedTexture = texture;
        
        data.ThumbnailTexture = new Texture2D(256, 256, TextureFormat.RGB24, false);
        data.ThumbnailTexture.LoadImage(texture.EncodeToPNG());
        
        try
        {
            string modelPath = Path.Combine(SavedModelsPath, data.FileName);

            if (!Directory.Exists(modelPath))
            {
                Directory.CreateDirectory(modelPath);
            }

            byte[] bytes = texture.EncodeToPNG();
            File.WriteAllBytes(Path.Combine(modelPath, TEXTURE_FILENAME), bytes);

            bytes = data.ThumbnailTexture.EncodeToPNG();
            File.WriteAllBytes(Path.Combine(modelPath, THUMBNAIL_FILENAME), bytes);

            // A new entry joins the manifest only after both PNGs are written. If writing throws,
            // the entry is left out and the manifest is not rewritten, although the returned data
            // still holds its textures in memory.
            if (modelAdded)
            {
                persistentData.SavedColorModels.Add(data);
            }

            SaveManifest();
        }
        catch (Exception ex)
        {
            Debug.LogErrorFormat("Error saving color model data. {0}: {1}", ex.GetType().Name, ex.Message);
        }

        GC.Collect();
        Resources.UnloadUnusedAssets();
        return data;
    }

    /// <summary>
    /// Matches the entry by FileName, which is also the folder name. The manifest is saved even
    /// when the folder is gone, and the folder is still deleted recursively when no entry matches.
    /// </summary>
    public void DeleteColorModel(string localName)
    {
        SavedColorModelData savedModel = persistentData.SavedColorModels.Find(c => c.FileName == localName);
        if (savedModel == null)
        {
            Debug.LogWarningFormat("Saved model with name {0} not found on manifest. Checking local data anyway.", localName);
        }
        else
        {
            persistentData.SavedColorModels.Remove(savedModel);
            SaveManifest();
        }

        try
        {
            string modelPath = Path.Combine(SavedModelsPath, localName);
            if (!Directory.Exists(modelPath))
            {
                Debug.LogWarningFormat("Model to delete {0} does not exists.", modelPath);
                return;
            }

            Directory.Delete(modelPath, true);
        }
        catch (Exception ex)
        {
            Debug.LogErrorFormat("Error deleting {0} stored color model. {1}: {2}", localName, ex.GetType().Name,
                ex.Message);
        }

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Checks the manifest only, not the folders on disk.
    /// </summary>
    public bool CheckIfColorModelExists(string colorModelId)
    {
        for (int i = 0; i < persistentData.SavedColorModels.Count; i++)
        {
            if (persistentData.SavedColorModels[i].ColorModelId == colorModelId)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Dropping these references lets the unload below free the textures, and the next
    /// LoadSavedColorModelData call decodes them from disk again.
    /// </summary>
    public void ReleaseTextureData()
    {
        for (int i = 0; i < SavedColorModels.Count; i++)
        {
            SavedColorModels[i].ExtractedTexture = null;
            SavedColorModels[i].ThumbnailTexture = null;
        }
        
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
    
    /// <summary>
    /// Empties the in-memory list and recursively deletes the whole saved models folder, manifest
    /// file included.
    /// </summary>
    public void RemoveAllData()
    {
        persistentData.SavedColorModels.Clear();
        Directory.Delete(Path.Combine(Application.persistentDataPath, SAVED_MODELS_DIRECTORY),true);
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
