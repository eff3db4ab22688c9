/*
 * Plain data classes that mirror a JSON description of books and their named sets of files. They
 * are read through JsonUtility, which fills only public fields of Serializable classes such as
 * these.
 */
using System;
using UnityEngine;

[Serializable]
public class MarkerData
{
    public Book[] dataSets;
    public static MarkerData CreateFromJSON(string jsonString)
    {
        // JsonUtility fills matching public fields, and fields missing from the JSON keep their
        // default values.
        return JsonUtility.FromJson<MarkerData>(jsonString);
    }
}

[Serializable]
public class Book
{
    public enum Pages { Page1, Page2, Page3, Page4, Page5, Page6, Page7, Page8, Page9, Page10, Page11, Page12, Page13, Page14, Page15, Page16 };
    public string name;
    public Data[] sets;
}

[Serializable]
public class Data {
    public string name;
    public string[] files;
}
