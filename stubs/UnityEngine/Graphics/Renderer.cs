// Stand-in for UnityEngine's Renderer, MeshRenderer, SkinnedMeshRenderer and ParticleSystemRenderer:
// materials (instanced on first read of material(s), as Unity does) and world bounds from the mesh.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mats;
		bool instanced;

		public bool enabled { get; set; } = true;

		// A renderer starts with one blank material, as a scene object's renderer has one.
		Material[] Mats { get { return mats ?? (mats = new[] { new Material(Shader.Find("Standard")) }); } }

		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					Material[] m = Mats;
					for (int i = 0; i < m.Length; i++)
					{
						if (m[i] != null)
						{
							m[i] = new Material(m[i]) { name = m[i].name + " (Instance)" };
						}
					}
					instanced = true;
				}
				return (Material[])Mats.Clone();
			}
			set { mats = (Material[])value.Clone(); instanced = true; }
		}

		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { mats = new[] { value }; instanced = true; }
		}

		internal virtual Bounds LocalBounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds();
			}
		}

		// The world-space box around the local bounds.
		public Bounds bounds { get { return Physics.WorldBox(LocalBounds, transform.localToWorldMatrix); } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Bounds localBounds { get; set; }

		internal override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : localBounds; } }

		// No bones move here: the baked mesh is the shared mesh as it is.
		public void BakeMesh(Mesh mesh)
		{
			if (sharedMesh != null)
			{
				sharedMesh.CopyTo(mesh);
			}
		}
	}

	public class ParticleSystemRenderer : Renderer
	{
	}
}
