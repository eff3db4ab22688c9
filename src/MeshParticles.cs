/*
 * Stores, for one ColorModelMeshRenderer, a serializable list of vertex particles. Each entry
 * pairs a vertex index and a RecognizableColor with an optional ParticleSystem. ClearParticles
 * stops and hides all of those systems.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class MeshParticles
{
	public ColorModelMeshRenderer ColorModelMesh { get;  protected set; }

	public List<VertexParticle> VerticesParticles = new List<VertexParticle>();

	public MeshParticles(ColorModelMeshRenderer colorModelMesh)
	{
		ColorModelMesh = colorModelMesh;
	}

	public void ClearParticles()
	{
		// The list and each entry's ParticlesAtVertex reference stay as they are; only the systems
		// are stopped and their GameObjects deactivated.
		for (int i = 0; i < VerticesParticles.Count; i++) {

			ParticleSystem particles = VerticesParticles[i].ParticlesAtVertex;
			if (particles != null) {
				particles.Stop();
				particles.gameObject.SetActive(false);
				particles = null;
			}
			
		}
	}

	[Serializable]
	public class VertexParticle
	{
		public int VertexIndex;
		public RecognizableColor Color;
		public ParticleSystem ParticlesAtVertex;

		/// <summary>
		/// ParticlesAtVertex is not set here and stays null until assigned, which ClearParticles
		/// skips.
		/// </summary>
		public VertexParticle(int vertexIndex, RecognizableColor color)
		{
			VertexIndex = vertexIndex;
			Color = color;
		}
	}
}
