/*
 * Scans the textures of a color model's meshes for vertices whose texel matches a recognizable
 * color, then keeps particle effects playing on some of those vertices for the color currently
 * linked. RecognizeModelMeshes starts one CheckColorMesh coroutine per mesh, which samples
 * vertices at shrinking strides and records a VertexParticle for each color it finds.
 * UpdateParticlesPositions runs once per end of frame; it assigns pooled particle systems up to
 * the effect's per-model limit and moves them onto the vertices' current world positions.
 * LinkColorWithParticle chooses the color and effect pair, and DeInit stops every coroutine and
 * clears all state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParticlePlacer : MonoBehaviour {

	/// <summary>
	/// Records one mesh's scan coroutine and its progress. IsScanning and the duplicate-scan checks
	/// both read these records.
	/// </summary>
	[System.Serializable]
	public class ColorModelCheckCorotine {

		public enum CheckMeshesStatus { Undone, Checking, Done }

		public Coroutine Coroutine;
		public ColorModel ColorModel;
		public ColorModelMeshRenderer ColorModelMesh;
		public CheckMeshesStatus Status;

		public ColorModelCheckCorotine(ColorModel colorModel, ColorModelMeshRenderer colorModelMesh)
		{
			this.ColorModel = colorModel;
			this.ColorModelMesh = colorModelMesh;
			this.Status = CheckMeshesStatus.Undone;
		}
	}

	[System.Serializable]
	public class ColorParticle
	{
		public RecognizableColor Color;
		public ParticleEffectDefinition Particle;
	}

	[SerializeField]
	private GameObject poolObject;

	/// <summary>
	/// Start replaces a zero or negative value with 100.
	/// </summary>
	[SerializeField]
	private int vertexPerParticles = 50;
	public int VertexPerParticles { get { return this.vertexPerParticles; } set { this.vertexPerParticles = value; } }

	/// <summary>
	/// Strides for successive scan passes, from coarse to fine. With 2500 vertices, stride 1000
	/// samples 0, 1000 and 2000, then stride 300 samples 0, 300 … 2400, so index 0 is visited in
	/// every pass.
	/// </summary>
	[SerializeField]
	private int[] loopSteps = new int[] { 1000, 300, 10, 3 };
	public int[] LoopSteps { get { return this.loopSteps; } set { this.loopSteps = value; } }

	[SerializeField]
	private List<ColorModelMeshParticles> colorModelMeshParticles = new List<ColorModelMeshParticles>();

	[SerializeField]
	private List<RecognizableColor> foundColors = new List<RecognizableColor>();

	public int ScannedVerticesCount { get ; protected set; }

	[SerializeField]
	private List<ParticleSystem> particlesPool = new List<ParticleSystem>();

	/// <summary>
	/// Only a check in the Checking state counts; Undone and Done checks do not.
	/// </summary>
	public bool IsScanning {
		get {
			return this.checkCoroutines.Find(c => c.Status == ColorModelCheckCorotine.CheckMeshesStatus.Checking) != null;
		}
	}

	private ColorParticle currentColorWithParticle = new ColorParticle();
	public ColorParticle CurrentColorWithParticle {
		get {
			return this.currentColorWithParticle;
		}
	}

	private Coroutine updateParticlesCoroutine = null;

	private List<ColorModelCheckCorotine> checkCoroutines = new List<ColorModelCheckCorotine>();

	void Start()
	{
		// Creates a pool parent under this object when none is assigned.
		if (poolObject == null)
		{
			poolObject = new GameObject("ParticlesPool");
			poolObject.transform.SetParent(transform, false);
		}
		if (vertexPerParticles <= 0)
		{
			Debug.LogWarningFormat("Vertex per particles value is invalid ({0}). Setting default value ({1})", this.vertexPerParticles, 100);
			this.vertexPerParticles = 100;
		}
	}

	public void Init()
	{
		// The null check keeps a second update loop from starting. RecognizeModelMeshes and
		// LinkColorWithParticle use the same guard.
		if (this.updateParticlesCoroutine == null)
		{
			this.updateParticlesCoroutine = StartCoroutine(this.UpdateParticlesPositions());
		}
	}

	public void DeInit()
	{
		// CleanParticles destroys the pooled systems and forgets all models before the coroutines
		// are stopped. After DeInit, Init or RecognizeModelMeshes starts from an empty state.
		this.CleanParticles();
		for (int cAct = 0; cAct < this.checkCoroutines.Count; ++cAct)
		{
			if (this.checkCoroutines[cAct].Coroutine != null) {
				StopCoroutine(this.checkCoroutines[cAct].Coroutine);
			}
		}
		this.checkCoroutines.Clear();
		if (this.updateParticlesCoroutine != null) {
			StopCoroutine(this.updateParticlesCoroutine);
		}
		this.updateParticlesCoroutine = null;
		this.ScannedVerticesCount = 0;
		this.foundColors.Clear();
	}

	System.Collections.IEnumerator UpdateParticlesPositions()
	{
		while (true)
		{
			for (int i = 0; i < colorModelMeshParticles.Count; i++)
			{
				// Until a color and an effect are linked, every model is skipped, but the loop
				// still yields each frame.
				if (currentColorWithParticle == null || currentColorWithParticle.Color == null || currentColorWithParticle.Particle == null) continue;
				List<MeshParticles> modelMeshParticles = colorModelMeshParticles[i].MeshParticles;

				List<MeshParticles.VertexParticle> selectableVertices = new List<MeshParticles.VertexParticle>();
				List<MeshParticles.VertexParticle> foundVertices = new List<MeshParticles.VertexParticle>();

				for (int j = 0; j < modelMeshParticles.Count; j++)
				{
					MeshParticles meshParticles = modelMeshParticles[j];
					for (int k = 0; k < meshParticles.VerticesParticles.Count; k++)
					{
						MeshParticles.VertexParticle v = meshParticles.VerticesParticles[k];
						// A vertex of any other color hands its particles back to the pool.
						if (v.Color != this.currentColorWithParticle.Color)
						{
							if (v.ParticlesAtVertex != null)
							{
								PoolParticles(v.ParticlesAtVertex);
								v.ParticlesAtVertex = null;
							}
							continue;
						}
						// A finished system is pooled and its vertex freed. A live one counts
						// toward the limit, and any vertex without a system becomes a candidate.
						if (v.ParticlesAtVertex != null
							&& !v.ParticlesAtVertex.IsAlive())
						{
							PoolParticles(v.ParticlesAtVertex);
							v.ParticlesAtVertex = null;
						}
						else if (v.ParticlesAtVertex != null
							&& v.ParticlesAtVertex.IsAlive())
						{
							foundVertices.Add(v);
						}

						if (v.ParticlesAtVertex == null)
						{
							selectableVertices.Add(v);
						}
					}
				}

				// The limit applies per model across all of its meshes. With MaxSpawnersPerModel 5
				// and 3 live systems, two candidates are picked; a negative value picks none.
				int neededParticles = (this.currentColorWithParticle.Particle.MaxSpawnersPerModel - foundVertices.Count);
				for (int j = 0; j < neededParticles; ++j)
				{
					if (selectableVertices.Count == 0) break;
					MeshParticles.VertexParticle selectedVertex = selectableVertices.Random();
                    selectedVertex.ParticlesAtVertex = GetParticles(currentColorWithParticle.Particle.EffectParticleId);
                    if (selectedVertex.ParticlesAtVertex != null)
					{
						selectedVertex.ParticlesAtVertex.Play();
						selectedVertex.ParticlesAtVertex.startColor = currentColorWithParticle.Color.MainColor;
						foundVertices.Add(selectedVertex);
					}
					// The vertex is removed even when GetParticles returned null, so each vertex
					// is tried at most once per frame.
					selectableVertices.Remove(selectedVertex);
				}

				for (int j = 0; j < modelMeshParticles.Count; j++)
				{
					MeshParticles mp = modelMeshParticles[j];
					Mesh mesh = mp.ColorModelMesh.Mesh;
					Renderer r = mp.ColorModelMesh.Renderer;
					// The vertex array is read once per mesh instead of once per vertex.
					Vector3[] vertex = mesh.vertices;

					for (int k = 0; k < mp.VerticesParticles.Count; k++)
					{
						MeshParticles.VertexParticle vertexParticle = mp.VerticesParticles[k];
						if (vertexParticle.ParticlesAtVertex != null && vertexParticle.ParticlesAtVertex.IsAlive())
						{
							Vector3 p = vertex[vertexParticle.VertexIndex];
							// The mesh-space vertex is scaled by RelativeScale.x and moved into
							// world space by the renderer's transform. While the parent is
							// inactive, the system is parked at (1000, 1000, 1000), the same spot
							// SpawnParticle uses.
							Vector3 pos = mp.ColorModelMesh.Parent.gameObject.activeSelf ? r.transform.TransformPoint(p * mp.ColorModelMesh.RelativeScale.x) : new Vector3(1000, 1000, 1000);
							vertexParticle.ParticlesAtVertex.gameObject.transform.position = pos;
							// The layer is copied so the particles are drawn by whichever cameras
							// draw the model.
							vertexParticle.ParticlesAtVertex.gameObject.layer = r.gameObject.layer;
						}
					}
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// The system is named after its prefab because GetParticles matches pooled systems by name. It
	/// is added to the pool straight away, so it is already tracked while in use.
	/// </summary>
	private ParticleSystem SpawnParticle(ParticleEffectDefinition particleEffecInfo)
	{
		ParticleSystem newSystem = Instantiate<ParticleSystem>(particleEffecInfo.ParticlesToSpawn);
		newSystem.transform.position = new Vector3(1000, 1000, 1000);
		newSystem.name = particleEffecInfo.ParticlesToSpawn.name;
		newSystem.transform.SetParent(this.poolObject.transform, false);
		this.particlesPool.Add(newSystem);

		return newSystem;
	}

	private ParticleSystem GetParticles(string colorParticleId)
	{
		// Returns null when the id is not in the database.
		ParticleEffectDefinition particle = Director.ColorParticlesDatabase.FindColorParticle(colorParticleId);
		if (particle == null)
		{
			return null;
		}

		string psName = particle.ParticlesToSpawn.name;
		int i = 0;
		for (i = 0; i < this.particlesPool.Count; ++i)
		{
			ParticleSystem ps = this.particlesPool[i];
			// Reuses the first inactive pooled system with the prefab's name, switching it back
			// on. Spawns a new one only when none is free.
			if (ps.name != psName || ps.gameObject.activeSelf) continue;
			ps.gameObject.SetActive(true);
			return ps;
		}
		return SpawnParticle(Director.ColorParticlesDatabase.FindColorParticle(colorParticleId));
	}

	private void PoolParticles(ParticleSystem particles)
	{
		// An inactive system is what GetParticles treats as free for reuse.
		particles.Stop();
		particles.gameObject.SetActive(false);
	}

	public void RecognizeModelMeshes(ColorModel targetModel)
	{
		// Falls back to the default strides when none are set.
		if(this.loopSteps == null || this.loopSteps.Length == 0)
		{
			this.loopSteps = new int[] { 1000, 300, 10, 3 };
		}

		if (this.updateParticlesCoroutine == null)
		{
			this.updateParticlesCoroutine = StartCoroutine(this.UpdateParticlesPositions());
		}

		ColorModelMeshParticles modelParticles = this.colorModelMeshParticles.Find(o => o.ColorModel == targetModel);
		if (modelParticles == null)
		{
			modelParticles = new ColorModelMeshParticles()
			{
				ColorModel = targetModel
			};
			this.colorModelMeshParticles.Add(modelParticles);
		}

		foreach (ColorModelMeshRenderer modelMesh in targetModel.ColorModelMeshes)
		{
			// A mesh that has any record, in any state, is skipped. It can be scanned again only
			// after DeInit or CleanModelParticles removes its record.
			if (this.checkCoroutines.Find(c => c.ColorModelMesh == modelMesh) != null)
			{
				Debug.LogWarningFormat("Model mesh {0} is checked or being checked", modelMesh.name);
				continue;
			}
			MeshParticles meshParticle = modelParticles.MeshParticles.Find(o => o.ColorModelMesh == modelMesh);
			if (meshParticle == null)
			{
				meshParticle = new MeshParticles(modelMesh);
				modelParticles.MeshParticles.Add(meshParticle);
			}

			ColorModelCheckCorotine coroutine = new ColorModelCheckCorotine(targetModel, modelMesh);
			// The record must be in the list before StartCoroutine, because CheckColorMesh looks
			// itself up on its first step and StartCoroutine runs that step at once.
			this.checkCoroutines.Add(coroutine);
			coroutine.Coroutine = StartCoroutine(this.CheckColorMesh(modelMesh, meshParticle));
		}
	}

	System.Collections.IEnumerator CheckColorMesh(ColorModelMeshRenderer colorMesh, MeshParticles meshParticle)
	{
		ColorModelCheckCorotine check = this.checkCoroutines.Find(c => c.ColorModelMesh == colorMesh);
		if (check != null && check.Status != ColorModelCheckCorotine.CheckMeshesStatus.Undone)
		{
			Debug.LogWarningFormat("Color mesh {0} is checked or being checked", colorMesh.name);
			yield break;
		}
		if (check == null)
		{
			Debug.LogWarning("Define and store coroutine to check model");
			yield break;
		}
		check.Status = ColorModelCheckCorotine.CheckMeshesStatus.Checking;

		Debug.LogFormat("Checking {0}", colorMesh.name);
		Texture2D tex = colorMesh.Renderer.material.mainTexture as Texture2D;
		Mesh mesh = colorMesh.Mesh;

		Vector3[] vertices = mesh.vertices;
		// Uses the second UV set when the mesh has one and the first set otherwise.
		Vector2[] uvs = (mesh.uv2.Length == 0) ? mesh.uv : mesh.uv2;

		for (int loopStepIndex = 0; loopStepIndex < this.loopSteps.Length; ++loopStepIndex)
		{
			int targetLoopStep = this.loopSteps[loopStepIndex];
			for (int vertIndex = 0; vertIndex < vertices.Length; vertIndex += targetLoopStep)
			{
				RecognizableColor colorFound = this.GetColorAtVertex(vertIndex, tex, uvs, colorMesh);
				if (colorFound == null) continue;

				meshParticle.VerticesParticles.Add(
					new MeshParticles.VertexParticle(vertIndex, colorFound));
				meshParticle.ColorModelMesh.IsBakingMesh = true;
				// Yields only after finding a color, so a scan with many matches spreads over many
				// frames while texels without a match cost no frame.
				yield return null;
			}
		}

		Debug.LogFormat("Checked {0} mesh.", colorMesh.name);
		check.Status = ColorModelCheckCorotine.CheckMeshesStatus.Done;
	}

	/// <summary>
	/// Scales the UV to pixel coordinates and looks up the texel's color. For example, uv (0.5,
	/// 0.25) on a 256×256 texture reads pixel (128, 64). Any exception, such as a missing texture
	/// or an index past the UV array, is logged and gives null, which the scan treats as no color.
	/// </summary>
	RecognizableColor GetColorAtVertex(int vertexIndex, Texture2D tex, Vector2[] uvs, ColorModelMeshRenderer renderer)
	{
		try
		{
			Vector2 uv = uvs[vertexIndex];
			uv.x *= tex.width;
			uv.y *= tex.height;
			Color32 col = tex.GetPixel((int)uv.x, (int)uv.y);
			
			return Director.ColorParticlesDatabase.GetRecognizableColor(col);
		}
		catch(System.Exception exc)
		{
			Debug.LogWarningFormat("Error checking {0} uv at index {1}. Error: {2}", renderer.name, vertexIndex, exc.Message);
			return null;
		}
	}

	/// <summary>
	/// Destroys every pooled system, forgets all models and unlinks the color. Running scan
	/// coroutines and their records are left alone.
	/// </summary>
	public void CleanParticles()
	{
		for (int i = 0; i < this.colorModelMeshParticles.Count; i++)
		{
			this.colorModelMeshParticles[i].ClearParticles();
		}
		this.colorModelMeshParticles.Clear();

		for (int i = this.particlesPool.Count - 1; i >=0 ; i--)
		{
			Destroy(this.particlesPool[i].gameObject);
		}
		this.particlesPool.Clear();

		this.currentColorWithParticle.Color = null;
		this.currentColorWithParticle.Particle = null;
	}

	/// <summary>
	/// Walks backwards so that removing an entry does not skip the next one. Records whose
	/// Coroutine is null are skipped and kept.
	/// </summary>
	public void CleanModelParticles(ColorModel colorModel)
	{
		for (int cAct = this.checkCoroutines.Count - 1; cAct >= 0; --cAct)
		{
			ColorModelCheckCorotine cc = this.checkCoroutines[cAct];
			if (cc == null || cc.Coroutine == null) continue;
			if (cc.ColorModel == colorModel)
			{
				StopCoroutine(cc.Coroutine);
				this.checkCoroutines.Remove(cc);
			}
		}

		for (int lCC = this.colorModelMeshParticles.Count - 1; lCC >= 0; --lCC)
		{
			ColorModelMeshParticles cmp = this.colorModelMeshParticles[lCC];
			if (cmp.ColorModel != colorModel) continue;
			cmp.ClearParticles();
			this.colorModelMeshParticles.Remove(cmp);
		}
	}

	[System.Serializable]
	public class ColorModelMeshParticles
	{
		public ColorModel ColorModel;
		public List<MeshParticles> MeshParticles = new List<MeshParticles>();

		/// <summary>
		/// Clears the particles of every mesh in this model.
		/// </summary>
		public void ClearParticles()
		{
			for (int i = 0; i < this.MeshParticles.Count; i++)
			{
				this.MeshParticles[i].ClearParticles();
			}
		}
	}

	public void LinkColorWithParticle(RecognizableColor color, ParticleEffectDefinition fx)
	{
		// Null arguments, and a repeat of the pair already linked, change nothing.
		if (color == null || fx == null) return;

		this.currentColorWithParticle = this.currentColorWithParticle ?? new ColorParticle();

		if (this.currentColorWithParticle.Color == color
			&& this.currentColorWithParticle.Particle == fx) return;

		// Returns every pooled system and clears the vertex assignments, so the next frame of the
		// update loop places the new effect from scratch.
		ClearSelectedParticle();
		this.currentColorWithParticle.Color = color;
		this.currentColorWithParticle.Particle = fx;

		for (int i = 0; i < this.colorModelMeshParticles.Count; i++)
		{
			ColorModelMeshParticles modelParticles = this.colorModelMeshParticles[i];
			modelParticles.ClearParticles();
		}

		if (this.updateParticlesCoroutine == null)
		{
			this.updateParticlesCoroutine = StartCoroutine(this.UpdateParticlesPositions());
		}
	}

	public void ClearSelectedParticle()
	{
		// Pools every system, but keeps them in particlesPool so GetParticles can reuse them. The
		// linked color and effect are then cleared, which stops placement.
		for (int i = 0; i < this.particlesPool.Count; i++)
		{
			ParticleSystem particles = this.particlesPool[i]; 
			this.PoolParticles(particles);
		}

		for (int i = 0; i < this.colorModelMeshParticles.Count; i++)
		{
			ColorModelMeshParticles modelParticles = this.colorModelMeshParticles[i];
			modelParticles.ClearParticles();
		}
		this.currentColorWithParticle.Color = null;
		this.currentColorWithParticle.Particle = null;
	}
}
