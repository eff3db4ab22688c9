/*
 * Drives one colorable 3D model. At Awake it wraps every child Renderer in a
 * ColorModelMeshRenderer, swaps in the extraction shader with fixed settings, and puts the drawn
 * texture into each material's _MainTex. Intro, idle and touch sounds share one AudioSource. A
 * touch is ignored unless animator layer 0 is in an Idle-tagged state and a two-second lock has
 * passed. When a mesh reports the model out of view, a countdown returns it to its local origin
 * unless it comes back first. The mesh array must be filled by SetComponents before SetShaders,
 * ToggleMeshColliders or SetOpacity can use it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Color Alive/Color Model")]
[RequireComponent(typeof(AudioSource))]
public class ColorModel : MonoBehaviour
{
	/// <summary>
	/// Renderers with this tag keep it, are not retagged ColorModel, and are skipped by both
	/// texture application and the shader swap.
	/// </summary>
	public const string EXCLUDE_TAG = "ExcludeColorModel";

    [SerializeField]
    protected Texture2D appliedTexture;
	[SerializeField]
	protected Animator animator;
    [SerializeField]
    protected Shader customShader;
    [SerializeField]
    protected Texture2D normalTexture;

    [SerializeField]
    protected AudioClip introClip;
    [SerializeField]
    protected AudioClip idleClip;
    [SerializeField]
    protected AudioClip actionClip;
    [SerializeField]
    protected float actionDelay;
    [SerializeField]
    protected AudioSource audioSource;

    /// <summary>
    /// Set when a touch animation starts and cleared by UnlockTouch two seconds later, or when the
    /// model is disabled, which stops UnlockTouch.
    /// </summary>
    private bool touchLocked;
	/// <summary>
	/// When true, Initialize skips SetShaders, so the model's materials keep their own shaders.
	/// </summary>
	public bool mainMenuModel = false;

	private ColorModelMeshRenderer[] colorModelMeshes;

	public ColorModelMeshRenderer[] ColorModelMeshes
    {
		get
        {
			// Builds the array on first read, so callers still get every child renderer even if
			// Initialize has not run yet.
			if (colorModelMeshes == null || colorModelMeshes.Length == 0) {
				SetComponents();
			}

			return colorModelMeshes;
		}
	}
	
	public ColorPageDefinition ColorPageDefinition { get;  set; }

	/// <summary>
	/// Uses the page definition's bundle filename when one is assigned, otherwise the GameObject's
	/// name.
	/// </summary>
	public virtual string ColorModelId
    {
		get
        {
			if (ColorPageDefinition != null) {
				return ColorPageDefinition.BundleFilename;
			} else {
				return this.name;
			}
		}
	}

	public virtual int TotalVertices { get; protected set; }
	
	public virtual Texture2D AppliedTexture
    {
		get
        {
			return appliedTexture;
		}
		set
        {
			appliedTexture = value;
		}
	}

	protected virtual void Awake()
    {
		Initialize();
	}

    void OnEnable()
    { 
        //playintro
        if (introClip != null)
        {
             audioSource.clip = introClip;
             // Stopping before Play makes the intro start from the beginning on every enable, even
             // if a clip was already playing.
             audioSource.Stop();
             audioSource.Play();
        }
    }

    void OnDisable()
    {      
        audioSource.Stop();
        touchLocked = false;
        repositioning = false;
    }

    public virtual void PerformTouchAnimation()
    {
        // A tap is dropped during a non-idle state or within two seconds of the last accepted tap,
        // so touches can't stack triggers.
        if (animator.GetCurrentAnimatorStateInfo(0).IsTag("Idle") && !touchLocked)
        {
            // The lock is set before the trigger fires, so a second call in the same frame is
            // already refused.
            touchLocked = true;
            StartCoroutine(UnlockTouch());
            animator.SetTrigger("touch");
            if (actionClip != null)
            {
             audioSource.clip = actionClip;
             audioSource.Stop();
             // The action sound begins actionDelay seconds after the touch trigger, replacing any
             // clip that was playing.
             audioSource.PlayDelayed(actionDelay);
            }
        }
    }

    public virtual void PerformIdleAnimation()
    {
        if (idleClip != null)
        {
            audioSource.clip = idleClip;
            audioSource.Stop();
            audioSource.Play();
        }
    }

    IEnumerator UnlockTouch()
    {
        yield return new WaitForSeconds(2f);
        touchLocked = false;
    }

    public virtual void PauseAnimation()
    {
       // Disabling the Animator freezes the current pose; ResumeAnimation re-enables it and
       // playback continues.
       animator.enabled = false;
    } 

   public virtual void ResumeAnimation()
    {
       animator.enabled = true;
    } 

	/// <summary>
	/// SetComponents has to run first because SetShaders and ApplyTexture loop over the mesh array
	/// it fills; the texture goes in last, after the shaders are set.
	/// </summary>
	public virtual void Initialize()
    {
		SetComponents();
		
		if (!mainMenuModel)
        {
			SetShaders();
		}

		if (appliedTexture != null) {

			ApplyTexture(appliedTexture);
		}
	}
	
	protected virtual void SetComponents()
    {
        audioSource = this.GetOrAddComponent<AudioSource>();
        // With playOnAwake off, clips only sound through the play methods here.
        audioSource.playOnAwake = false;

		animator = this.GetOrAddComponent<Animator>();
		// The array is built only once, so renderers added as children later are not picked up.
		if (colorModelMeshes == null || colorModelMeshes.Length == 0) {
			
			Renderer[] modelRenderers = gameObject.GetComponentsInChildren<Renderer>();
			colorModelMeshes = new ColorModelMeshRenderer[modelRenderers.Length];
			for (int i = 0; i < modelRenderers.Length; i++) {

				ColorModelMeshRenderer mr = modelRenderers[i].GetOrAddComponent<ColorModelMeshRenderer>();
				mr.Parent = this;
				// Every renderer, excluded ones included, gets a wrapper whose Parent points here;
				// only non-excluded ones are retagged ColorModel.
				if (modelRenderers[i].tag != ColorModel.EXCLUDE_TAG) {
					mr.tag = "ColorModel";
				}
				colorModelMeshes[i] = mr;
			}
		}
	}

	public virtual void ApplyTexture(Texture2D texture)
    {
		// With no meshes the call returns before storing the texture, so AppliedTexture keeps its
		// old value.
		if (colorModelMeshes == null || colorModelMeshes.Length == 0) {
			return;
		}
		
		appliedTexture = texture;

		for (int i = 0; i < colorModelMeshes.Length; i++) {

			ColorModelMeshRenderer colorModelMesh = colorModelMeshes[i];
			Renderer mr = colorModelMesh.Renderer;

			if (mr.tag == EXCLUDE_TAG) { // Excluded from texture application
				
				continue;
			}
			
			for (int m = 0; m < mr.materials.Length; m++) {

                // Materials without a _MainTex property are left untouched apart from a logged
                // warning.
                if (mr.materials[m].HasProperty("_MainTex"))
                {
                    mr.materials[m].SetTexture("_MainTex", texture);
                } 
                else
                {

                    Debug.LogWarningFormat("Property not found on {0} ", mr.gameObject.name);
                }
			}
		}
	}

    public virtual void RemoveCurrentTexture()
    {

        // Passing null clears _MainTex on every non-excluded material and sets AppliedTexture to
        // null.
        ApplyTexture(null);
    }

	/// <summary>
	/// Works in two passes. First, every material on mesh, skinned mesh or particle renderers,
	/// inactive ones included, whose shader name is empty gets Standard or
	/// Mobile/Particles/Additive. Then every non-excluded material in the mesh array is switched to
	/// the extraction shader, whatever the first pass left.
	/// </summary>
	protected virtual void SetShaders()
    {
        Shader shaderStandard = Shader.Find("Standard");

        MeshRenderer[] meshes = this.GetComponentsInChildren<MeshRenderer>(true);
        Debug.Log("Mesh Count: " + meshes.Length);
        if (meshes != null)
        {
            for (int m = 0; m < meshes.Length; m++)
            {
                Material[] materials = meshes[m].materials;
                if (materials != null)
                {
                    for (int i = 0; i < materials.Length; i++)
                    {
                        if (string.IsNullOrEmpty(materials[i].shader.name))
                        {
						    materials[i].shader = shaderStandard;
					    }
                    }
                }
            }
        }

        SkinnedMeshRenderer[] skinnedMeshes = this.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        Debug.Log("Skinned Mesh Count: " + skinnedMeshes.Length);
        if (skinnedMeshes != null)
        {
            for (int m = 0; m < skinnedMeshes.Length; m++)
            {
                Material[] materials = skinnedMeshes[m].materials;
                if (materials != null)
                {
                    for (int i = 0; i < materials.Length; i++)
                    {
                        if (string.IsNullOrEmpty(materials[i].shader.name))
                        {
						    materials[i].shader = shaderStandard;
					    }
                    }
                }
            }
        }
        Shader shaderMobParticleAdd = Shader.Find("Mobile/Particles/Additive");
        ParticleSystem[] particles = this.GetComponentsInChildren<ParticleSystem>(true);
        Debug.Log("Particles Count: " + particles.Length);
        if (particles != null)
        {
            for (int m = 0; m < particles.Length; m++)
            {
                Material[] materials = particles[m].GetComponent<ParticleSystemRenderer>().materials;
                if (materials != null)
                {
                    for (int i = 0; i < materials.Length; i++)
                    {
                        if (string.IsNullOrEmpty(materials[i].shader.name))
                        {
						    materials[i].shader = shaderMobParticleAdd;
					    }
                    }
                }
            }
        }

       // The shader and light cubemap come from Director.ExtractionParams, so that must be set up
       // before any model initializes with mainMenuModel false.
       Shader meshShader = Director.ExtractionParams.EvmevanShader;
		for (int i = 0; i < colorModelMeshes.Length; i++) {

			ColorModelMeshRenderer colorModelMesh = colorModelMeshes[i];
			Renderer mr = colorModelMesh.Renderer;

			if (mr.tag == EXCLUDE_TAG) { // Excluded from texture application
				
				continue;
			}

			for (int m = 0; m < mr.materials.Length; m++) {

                Material material = mr.materials[m];

                
                // Any non-null material with a shader passes this test, so every material on a
                // non-excluded renderer gets the shader and the fixed values below.
                if (material != null && material.shader != null && material.shader.name != null){

                    material.shader = meshShader;
                                
                    material.SetTexture("_Normal", normalTexture);
                    material.SetFloat("_Brightness", -0.15f);
                    material.SetInt("_Color_Mult", 3);
                    material.SetFloat("_Opacity", 1f);
				    material.SetTexture("_Light_Cubemap", Director.ExtractionParams.LightCubemap);

				}

            }

			
		}
		
	}

	public virtual void ToggleMeshColliders(bool enabled)
    {
		for (int i = 0; i < colorModelMeshes.Length; i++) {

			ColorModelMeshRenderer colorModelMesh = colorModelMeshes[i];
			colorModelMesh.ToggleMeshCollider(enabled);
		}
	}

    #region Reposition Model Methodss
    /// <summary>
    /// The flag keeps a second countdown from starting while one is already pending.
    /// </summary>
    bool repositioning = false;
    private Coroutine repositionCoroutine;
    public void StartRepositionModel()
    {
        if (!repositioning)
        {
            repositioning = true;
            repositionCoroutine = StartCoroutine(Reposition());
        }
    }

    public void StopRepositionModel()
    {
        // Cancels a pending countdown, so a model that comes back into view stays where it was
        // moved.
        if (repositioning)
        {
            repositioning = false;
            if (repositionCoroutine != null)
            {
                StopCoroutine(repositionCoroutine);
                repositionCoroutine = null;
            }
        }
    }

    /// <summary>
    /// Example: the model leaves view at t=0. If it returns at t=3, StopRepositionModel cancels
    /// this. If it is still out at t=4, localPosition is reset to (0, 0, 0).
    /// </summary>
    IEnumerator Reposition()
    {
        float timeToResetPosition = 4.0f; 
        yield return new WaitForSeconds(timeToResetPosition);
        transform.localPosition = new Vector3(0, 0, 0);
        // Clearing the flag lets a later exit from view start a new countdown.
        repositioning = false;
        yield return null;
    }
    #endregion


    public void SetOpacity(float opacity)
    {
        // A null array returns early; an empty array just loops zero times.
        if (colorModelMeshes == null)
        {
            return;
        }
        for (int j = 0; j < colorModelMeshes.Length; j++)
        {
            Renderer renderer = colorModelMeshes[j].Renderer;
            for (int i = 0; i < renderer.materials.Length; i++)
            {
                Material material = renderer.materials[i];
                // Only materials that expose _Opacity are changed; others keep their current look.
                if (material != null && material.shader != null && material.HasProperty("_Opacity"))
                {
                    material.SetFloat("_Opacity", opacity);
                }
            }
        }
    }
}
