/*
 * Asset holding the photo filter list. A serialized core list feeds a runtime list, which
 * Initialize rebuilds as the core filters followed by each colour book's filters, in book order.
 * CreateCoreFiltersFromResources regenerates the core list from every Filter asset under
 * Resources/Filters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FiltersDatabase : ScriptableObject
{
    [SerializeField]
    List<PhotoFilterDefinition> corePhotoFilters = new List<PhotoFilterDefinition>();

    List<PhotoFilterDefinition> photoFilters = new List<PhotoFilterDefinition>();
    public List<PhotoFilterDefinition> PhotoFilters
    {
        get
        {
            return this.photoFilters;
        }
    }

    public void Initialize()
    {
        // Cleared first so that calling Initialize again does not duplicate entries. The books
        // come from Director.Instance, which must already have its book database.
        this.photoFilters.Clear();

        this.photoFilters.AddRange(corePhotoFilters);
        var colorbooks = Director.Instance.ColorBooksDatabase.ColorBooks;
        for (int i = 0; i < colorbooks.Count; i++)
        {
            ColorBookDefinition colorBook = colorbooks[i];
            this.photoFilters.AddRange(colorBook.BookFilters);
        }
    }

    public void CreateCoreFiltersFromResources()
    {

        this.corePhotoFilters.Clear();

        Filter[] all_filters = Resources.LoadAll<Filter>("Filters");

        for (int i = 0; i < all_filters.Length; i++)
        {

            // Lower-cases only the first letter of the asset name, so "Sepia" becomes "sepia".
            // Core entries get an empty book id and are never premium.
            PhotoFilterDefinition def = new PhotoFilterDefinition
            {
                FilterId =  string.Format("{0}{1}",all_filters[i].name.Substring(0, 1).ToLower(), all_filters[i].name.Substring(1)),
                BookId = string.Empty,
                IsPremium = false,
                FilterObject = all_filters[i]
            };
            this.corePhotoFilters.Add(def);
        }
    }
}
