/*
 * A background asset whose unlock id is its BackgroundId.
 */
using UnityEngine;

public class BackgroundDefinition : EvmevanAsset
{
    public string BackgroundId;
    public Sprite Image;

    public override string UnlockableId
    {
        get
        {
            return BackgroundId;
        }
    }
}
