/*
 * Extension helpers for swapping, picking and uniquely adding list items, transposing and
 * quarter-turn rotating jagged arrays, reparenting transforms, integer range checks, listing enum
 * values and copying components by reflection. The rotation helpers build on Transpose, and
 * AddComponent builds on GetCopyOf. The other helpers stand alone and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Extended
{
    public static void Swap<T>(this IList<T> list, int indexA, int indexB)
    {
        T temp = list[indexA];
        list[indexA] = list[indexB];
        list[indexB] = temp;
    }

    /// <summary>
    /// Uses the first occurrence of each value found by IndexOf. If either value is absent the list
    /// is left unchanged.
    /// </summary>
    public static void Swap<T>(this IList<T> list, T a, T b)
    {
        var indexA = list.IndexOf(a);
        var indexB = list.IndexOf(b);

        if (indexA > -1 && indexB > -1)
        {
            list.Swap(indexA, indexB);
        }
    }

    /// <summary>
    /// Throws on an empty list, since index Count - 1 is then out of range.
    /// </summary>
    public static T Last<T>(this IList<T> list)
    {
        return list[list.Count - 1];
    }

    /// <summary>
    /// Throws on an empty list.
    /// </summary>
    public static T First<T>(this IList<T> list)
    {
        return list[0];
    }

    /// <summary>
    /// The integer Range excludes its upper bound, so the index falls in 0..Count-1. An empty list
    /// yields index 0 and throws.
    /// </summary>
    public static T Random<T>(this IList<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Duplicates are judged by Contains, so by the element type's equality. Returns whether the
    /// value was added.
    /// </summary>
    public static bool AddUnique<T>(this IList<T> list, T value)
    {
        if (list.Contains(value))
        {
            return false;
        }

        list.Add(value);
        return true;
    }

    /// <summary>
    /// Assumes every row has the length of arr[0]: m is the row count and n the column count.
    /// Square input is copied row by row and swapped across the diagonal. Otherwise a new n×m array
    /// is filled, so a 2×3 array becomes 3×2 with trans[i][j] = arr[j][i].
    /// </summary>
    public static T[][] Transpose<T>(this T[][] arr)
    {
        int m = arr.Length, n = arr[0].Length;
        T[][] trans = new T[n][];

        if (m == n)
        {
            // square matrix
            trans = arr.Select(row => (T[])row.Clone()).ToArray();
            // Only cells below the diagonal (j < i) are visited, so each pair is swapped once.
            // Visiting both halves would swap every pair back.
            for (int i = 1; i < m; i++)
                for (int j = 0; j < i; j++)
                {
                    T temp = trans[i][j];
                    trans[i][j] = trans[j][i];
                    trans[j][i] = temp;
                }
        }
        else
        {
            // rectangular matrix
            for (int i = 0; i < n; i++)
            {
                trans[i] = new T[m];
                for (int j = 0; j < m; j++)
                {
                    trans[i][j] = arr[j][i];
                }
            }
        }
        return trans;
    }

    /// <summary>
    /// Transposing and then reversing each row turns the matrix a quarter clockwise. For example,
    /// [[1,2],[3,4]] becomes [[1,3],[2,4]] and then [[3,1],[4,2]]. The caller's rows are not
    /// modified, because Transpose returns new arrays.
    /// </summary>
    public static T[][] Rotate90<T>(T[][] array)
    {
        array = array.Transpose();
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = array[i].Reverse().ToArray();
        }
        return array;
    }

    public static T[][] Rotate180<T>(T[][] array)
    {
        return (Rotate90(Rotate90(array)));
    }

    public static T[][] Rotate270<T>(T[][] array)
    {
        return (Rotate90(Rotate180(array)));
    }

    /// <summary>
    /// Reparenting keeps the world scale, which changes localScale under a scaled parent. The
    /// child's local scale is therefore saved and restored after it is placed at the given local
    /// position and rotation, which is identity when none is given.
    /// </summary>
    public static void AddChild(this Transform parent, Transform child, Vector3 position = default(Vector3), Quaternion? rotation = null)
    {
        var scale = child.localScale;

        child.parent = parent;
        child.localPosition = position;
        child.localRotation = rotation ?? Quaternion.identity;

        child.localScale = scale;
    }

    public static bool IsBetween(this int number, int bottom, int top, bool inclusive = true)
    {
        return inclusive
            ? number >= bottom && number <= top
            : number > bottom && number < top;
    }

    public static T RandomEnumValue<T>()
    {
        var v = Enum.GetValues(typeof(T));
        return (T)v.GetValue(UnityEngine.Random.Range(0, v.Length));
    }

    public static IEnumerable<T> GetValues<T>()
    {
        return Enum.GetValues(typeof(T)).Cast<T>();
    }

    /// <summary>
    /// Copies the writable properties and fields declared directly on the component's runtime type
    /// (DeclaredOnly), so inherited members are not copied. Returns null when the two runtime types
    /// differ. Properties whose setter or getter throws are skipped.
    /// </summary>
    public static T GetCopyOf<T>(this Component comp, T other) where T : Component
    {
        Type type = comp.GetType();
        if (type != other.GetType()) return null; // type mis-match
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Default | BindingFlags.DeclaredOnly;
        PropertyInfo[] pinfos = type.GetProperties(flags);
        foreach (var pinfo in pinfos)
        {
            if (pinfo.CanWrite)
            {
                try
                {
                    pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
                }
                catch { } // In case of NotImplementedException being thrown. For some reason specifying that exception didn't seem to catch it, so I didn't catch anything specific.
            }
        }
        FieldInfo[] finfos = type.GetFields(flags);
        foreach (var finfo in finfos)
        {
            finfo.SetValue(comp, finfo.GetValue(other));
        }
        return comp as T;
    }

    /// <summary>
    /// Adds a fresh component of type T and fills it from toAdd through GetCopyOf.
    /// </summary>
    public static T AddComponent<T>(this GameObject go, T toAdd) where T : Component
    {
        return go.AddComponent<T>().GetCopyOf(toAdd);
    }
}
