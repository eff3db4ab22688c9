/*
 * Collects the selectable backgrounds: the serialized basic ones, reset to non-exclusive with an
 * empty BookId, followed by the backgrounds of each book currently loaded. The list changes only
 * when Initialize runs, so it must be rerun after books are loaded or unloaded.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackgroundsDatabase : ScriptableObject
{
	[SerializeField]
	private List<BackgroundDefinition> basicBackgrounds = new List<BackgroundDefinition>();

	private List<BackgroundDefinition> backgrounds = new List<BackgroundDefinition>();

	public List<BackgroundDefinition> Backgrounds
	{
		get
		{
			return backgrounds;
		}
	}

	public List<BackgroundDefinition> GetBackgroundsByBook(string bookId)
	{
		// Basic backgrounds match string.Empty, not null, because Initialize sets their BookId to
		// the empty string.
		return backgrounds.FindAll((BackgroundDefinition b) => b.BookId == bookId);
	}

	public void Initialize()
	{
		for (int i = 0; i < basicBackgrounds.Count; i++)
		{
			basicBackgrounds[i].IsBookExclusive = false;
			basicBackgrounds[i].BookId = string.Empty;
		}
		backgrounds.Clear();
		backgrounds.AddRange(basicBackgrounds);
		for (int j = 0; j < Director.Instance.ColorBooksDatabase.ColorBooks.Count; j++)
		{
			backgrounds.AddRange(Director.Instance.ColorBooksDatabase.ColorBooks[j].BookBackgrounds);
		}
	}
}
