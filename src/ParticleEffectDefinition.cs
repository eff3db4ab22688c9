/*
 * Describes an unlockable particle effect whose unlock identifier is EffectParticleId, with a
 * per-model spawner limit.
 */
using UnityEngine;

/// <summary>
/// An unlockable particle effect.
/// </summary>
public class ParticleEffectDefinition : EvmevanAsset
{
	public string EffectParticleId;
	public ParticleSystem ParticlesToSpawn;
	public int MaxSpawnersPerModel = 10;

	public override string UnlockableId {
		get {
			return EffectParticleId;
		}
	}
}
