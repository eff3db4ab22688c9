/*
 * Under Unity's serializer only the three public string fields persist; the auto-properties below
 * are never written.
 */
using System;
using UnityEngine;

[Serializable]
public class SavedColorModelData
{
    public string ColorModelId;
    public string SavedName;
    public string FileName;
    public Texture2D ExtractedTexture { get; set; }
    public Texture2D ThumbnailTexture { get; set; }
    public ColorPageDefinition ColorPage { get; set; }
}
