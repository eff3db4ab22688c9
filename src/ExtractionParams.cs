/*
 * Serializable settings for texture extraction: a shader, a flat texture and a light cubemap set
 * in the Inspector. When the shader or texture is unset, its getter looks it up by name or
 * Resources path and stores the result in the field. The cubemap has no fallback.
 */
using UnityEngine;

[System.Serializable]
public class ExtractionParams
{
    [SerializeField]
    protected Shader evmevanShader;

    [SerializeField]
    protected Texture2D flatTexture;

    [SerializeField]
    protected Cubemap lightCubemap;

    public string TextureProperty
    {
        get
        {
            return "_MainTex";
        }
    }

    public Shader EvmevanShader
    {
        get
        {
            // If Shader.Find returns null the field stays null, so the lookup runs again on the
            // next read.
            return this.evmevanShader != null ? this.evmevanShader : (this.evmevanShader = Shader.Find("Evmevan/Evmevan_Extract"));
        }
    }

    public Texture2D FlatTexture
    {
        get
        {
            // The as cast yields null if the asset is missing or not a Texture2D, and the load
            // then repeats on the next read.
            return this.flatTexture != null ? this.flatTexture : (this.flatTexture = Resources.Load("Textures/flat_normal") as Texture2D);
        }
    }

    public Cubemap LightCubemap
    {
        get
        {
            return this.lightCubemap;
        }
    }
}
