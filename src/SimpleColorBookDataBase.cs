/*
 * Asset that holds the editor-assigned list of simple book definitions and looks one up by BookId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SimpleColorBookDataBase : ScriptableObject
{
    [SerializeField]
    protected List<SimpleColorBookDefinition> books;

    public List<SimpleColorBookDefinition> ColorBooks
    {
        get { return books; }
    }

    /// <summary>
    /// Returns the first book with that id, or logs an error and returns null when none matches.
    /// </summary>
    public SimpleColorBookDefinition GetColorBookById(string bookId)
    {
        SimpleColorBookDefinition book = books.Find(b => b.BookId == bookId);

        if (book == null)
        {
            Debug.LogErrorFormat("The book {0} doesn't exists. Checkout this.", bookId);
        }

        return book;
    }
}
