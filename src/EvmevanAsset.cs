/*
 * Base for unlockable assets: a preview sprite, an id each subclass supplies, and runtime flags
 * that the databases set during their Initialize.
 */
using UnityEngine;

public abstract class EvmevanAsset : ScriptableObject
{
	public Sprite Preview;

	public abstract string UnlockableId { get; }

	public bool IsPremium { get; set; }

	public bool IsBookExclusive { get; set; }

	public string BookId { get; set; }
}
