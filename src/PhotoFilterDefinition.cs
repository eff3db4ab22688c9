/// <summary>
/// An unlockable photo filter.
/// </summary>
public class PhotoFilterDefinition : EvmevanAsset
{
	public string FilterId;
	public Filter FilterObject;

	/// <summary>
	/// The filter id doubles as the unlock key.
	/// </summary>
	public override string UnlockableId {
		get {
			return FilterId;
		}
	}
}
