// Stand-in for UnityEngine's Mesh and MeshFilter: vertex data arrays (getters return copies, as Unity's do).
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
		Color[] m_Colors = new Color[0];

		public Mesh()
		{
			name = "";
		}

		public Bounds bounds { get; set; }
		public int subMeshCount { get; set; } = 1;
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])(value ?? new Color[0]).Clone(); } }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Uv2 = new Vector2[0];
			m_Colors = new Color[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices)
			{
				b.Encapsulate(v);
			}
			bounds = b;
		}

		internal Mesh Copy()
		{
			return new Mesh { m_Vertices = m_Vertices, m_Uv = m_Uv, m_Uv2 = m_Uv2, m_Colors = m_Colors, bounds = bounds, subMeshCount = subMeshCount, name = name };
		}

		internal void CopyTo(Mesh target)
		{
			target.m_Vertices = m_Vertices;
			target.m_Uv = m_Uv;
			target.m_Uv2 = m_Uv2;
			target.m_Colors = m_Colors;
			target.bounds = bounds;
			target.subMeshCount = subMeshCount;
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		bool instanced;

		public Mesh sharedMesh { get { return shared; } set { shared = value; instanced = false; } }

		// As in Unity, reading mesh gives this filter its own copy of the shared mesh.
		public Mesh mesh
		{
			get
			{
				if (shared == null)
				{
					shared = new Mesh();
					instanced = true;
				}
				else if (!instanced)
				{
					shared = shared.Copy();
					instanced = true;
				}
				return shared;
			}
			set { shared = value; instanced = true; }
		}
	}
}
