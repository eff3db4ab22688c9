/*
 * Holds the loaded color book definitions and the selected book. LoadBook unloads everything, then
 * loads from Resources one of three things: the requested book, all five books when the id is null
 * in the PageSelect scene, or the book matching the current selection in the PlayScreen scene.
 * Lookups by id, bundle filename or page name only search what is loaded. Selecting a book sets
 * currentColorBook and emits BookSelected. SelectColorBookFromPlayScreen also stores the id as the
 * last selected book and emits SaveUserData. The other databases read ColorBooks during their own
 * Initialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ColorBooksDatabase : ScriptableObject
{
	public int Version;

	[SerializeField]
	protected List<ColorBookDefinition> books;

	protected ColorBookDefinition currentColorBook;

	public ColorBookDefinition CurrentColorBook
	{
		get
		{
			return currentColorBook;
		}
	}

	public List<ColorBookDefinition> ColorBooks
	{
		get
		{
			return books;
		}
	}

	public List<string> ColorBooksIds { get; protected set; }

	private void OnEnable()
	{
		// Copies each book's id onto its pages and rebuilds ColorBooksIds. Any exception is
		// logged, not thrown. Books added later by LoadBook do not pass through this step.
		SetBookID();
	}

	private void OnDisable()
	{
	}

	private void SetBookID()
	{
		try
		{
			ColorBooksIds = new List<string>();
			for (int i = 0; i < books.Count; i++)
			{
				ColorBooksIds.AddUnique(books[i].BookId);
				for (int j = 0; j < books[i].ColorPages.Count; j++)
				{
					books[i].ColorPages[j].BookId = books[i].BookId;
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
		}
	}

	public void LoadBook(string bookID)
	{
		// Unloading first means books holds only what this call loads.
		UnloadBook();
		Debug.Log("666 Book ID = " + bookID + " tempcurrentbook bookID =  " + currentColorBook);
		if (bookID != null)
		{
			// An id matching none of the five names loads nothing, and the Find below then leaves
			// currentColorBook null.
			if (bookID == "avengers")
			{
				books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Avengers/Avengers"));
			}
			if (bookID == "dcsupergirls")
			{
				books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/DCSuperHeroGirls/DCSuperHeroGirls"));
			}
			if (bookID == "frozen")
			{
				books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Frozen/Frozen"));
			}
			if (bookID == "skylanders")
			{
				books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Skylanders/Skylanders"));
			}
			if (bookID == "zombies")
			{
				books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Zombies/Zombies"));
			}
			currentColorBook = books.Find(x => x.BookId == bookID);
		}
		else if (SceneController.Instance.SceneName == "PageSelect")
		{
			books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Zombies/Zombies"));
			books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Avengers/Avengers"));
			books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Skylanders/Skylanders"));
			books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/DCSuperHeroGirls/DCSuperHeroGirls"));
			books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Frozen/Frozen"));
			// Reads the selection from the Director's database; UnloadBook does not touch
			// currentColorBook.
			currentColorBook = Director.Instance.ColorBooksDatabase.currentColorBook;
		}
		else if (SceneController.Instance.SceneName == "PlayScreen")
		{
			// Requires currentColorBook to be set. After the matching book is reloaded, books[0]
			// is that single entry. In any other scene with a null id, nothing is loaded and the
			// selection is unchanged.
			if (currentColorBook.BookId == "avengers")
			{
				books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Avengers/Avengers"));
			}
			if (currentColorBook.BookId == "dcsupergirls")
			{
				books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/DCSuperHeroGirls/DCSuperHeroGirls"));
			}
			if (currentColorBook.BookId == "frozen")
			{
				books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Frozen/Frozen"));
			}
			if (currentColorBook.BookId == "skylanders")
			{
				books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Skylanders/Skylanders"));
			}
			if (currentColorBook.BookId == "zombies")
			{
				books.Add(Resources.Load<ColorBookDefinition>("[ColorBooks]/Zombies/Zombies"));
			}
			currentColorBook = books[0];
		}
	}

	public void UnloadBook()
	{
		// Each asset is unloaded and its slot nulled before the list is cleared.
		for (int i = books.Count - 1; i > -1; i--)
		{
			Resources.UnloadAsset(books[i]);
			books[i] = null;
		}
		books.Clear();
	}

	public ColorBookDefinition GetColorBookById(string bookId)
	{
		ColorBookDefinition colorBookDefinition = books.Find(b => b.BookId == bookId);
		if (colorBookDefinition == null)
		{
			// A missing book is logged as an error, and null is still returned.
			Debug.LogErrorFormat("The book {0} doesn't exists. Checkout this.", bookId);
		}
		return colorBookDefinition;
	}

	public List<ColorPageDefinition> GetBookPages(string bookId)
	{
		ColorBookDefinition colorBookDefinition = books.Find(b => b.BookId == bookId);
		return (colorBookDefinition == null) ? null : colorBookDefinition.ColorPages;
	}

	public ColorPageDefinition GetPageByBundleFilename(string bundleFilename)
	{
		ColorPageDefinition colorPageDefinition = null;
		for (int i = 0; i < books.Count; i++)
		{
			for (int j = 0; j < books[i].ColorPages.Count; j++)
			{
				if (books[i].ColorPages[j].BundleFilename == bundleFilename)
				{
					colorPageDefinition = books[i].ColorPages[j];
					// This break leaves only the inner loop, so the search continues through later
					// books. If two books share a bundle filename, the later book's page is
					// returned.
					break;
				}
			}
		}
		return colorPageDefinition;
	}

	public ColorPageDefinition GetPageByName(string name)
	{
		ColorPageDefinition colorPageDefinition = null;
		for (int i = 0; i < books.Count; i++)
		{
			for (int j = 0; j < books[i].ColorPages.Count; j++)
			{
				if (books[i].ColorPages[j].name == name)
				{
					colorPageDefinition = books[i].ColorPages[j];
					// Same search pattern as above: with duplicate page names, the page from the
					// later book wins.
					break;
				}
			}
		}
		return colorPageDefinition;
	}

	public string GetBookNameById(string bookId)
	{
		ColorBookDefinition colorBookById = GetColorBookById(bookId);
		// A missing book yields the literal "Unkown" rather than null.
		return (colorBookById == null) ? "Unkown" : colorBookById.BookName;
	}

	public ColorBookDefinition SelectColorBook(string bookId)
	{
		ColorBookDefinition colorBookById = GetColorBookById(bookId);
		if (colorBookById == null)
		{
			// Throws rather than selecting a null book.
			throw new Exception(string.Format("The color book with id {0} doesn't exits!", bookId));
		}
		return SelectColorBook(colorBookById);
	}

	public ColorBookDefinition SelectColorBook(ColorBookDefinition colorBook)
	{
		currentColorBook = colorBook;
		GameEventManager.Emit(GameEventType.BookSelected, currentColorBook);
		return currentColorBook;
	}

	public ColorBookDefinition SelectColorBookFromPlayScreen(string bookID)
	{
		// LoadBook sets currentColorBook to the loaded book, or to null for an unknown id, and the
		// event carries that value.
		LoadBook(bookID);
		GameEventManager.Emit(GameEventType.BookSelected, currentColorBook);
		Director.UserSettingsManager.LastBookSelected = bookID;
		GameEventManager.Emit(GameEventType.SaveUserData);
		return currentColorBook;
	}

	public void SetBookAchievement()
	{
		// Only books loaded at the time of the call get their achievements created.
		foreach (ColorBookDefinition book in books)
		{
			book.CreateBookAchievements();
		}
	}
}
