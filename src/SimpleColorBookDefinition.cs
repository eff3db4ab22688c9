/*
 * Asset holding a book's display name, the BookId used for lookups, and its cover sprite.
 */
using UnityEngine;

public class SimpleColorBookDefinition : ScriptableObject
{
    public string BookName;
    public string BookId;
    public Sprite Cover;
}
