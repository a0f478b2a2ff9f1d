/*
 * Wraps the static System.Array helpers for searching, iterating and clearing as extension methods
 * on arrays. It also adds null-or-empty checks for arrays and lists, a length that falls back to a
 * given value for null, and a dump that starts with the count.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 配列とリストに対する拡張クラス
/// </summary>
public static class ArrayExtentions {
    public static bool IsNullOrEmpty<T>(this T[] self) {
        return self == null || self.Length == 0;
    }

    public static bool IsNullOrEmpty<T>(this List<T> self) {
        return self == null || self.Count == 0;
    }

    public static T Find<T>(this T[] self, Predicate<T> match) {
        return Array.Find(self, match);
    }

    public static T[] FindAll<T>(this T[] self, Predicate<T> match) {
        return Array.FindAll(self, match);
    }

    public static void ForEach<T>(this T[] self, Action<T> action) {
        Array.ForEach(self, action);
    }

    public static bool Exists<T>(this T[] self, Predicate<T> match) {
        return Array.Exists(self, match);
    }

    public static bool TrueForAll<T>(this T[] self, Predicate<T> match) {
        return Array.TrueForAll(self, match);
    }

    public static int FindIndex<T>(this T[] self, Predicate<T> match) {
        return Array.FindIndex(self, match);
    }

    public static int FindIndex<T>(this T[] self, int startIndex, Predicate<T> match) {
        return Array.FindIndex(self, startIndex, match);
    }

    /// <summary>
    /// Resets every element to its type's default (0, null, false); the array keeps its length.
    /// </summary>
    public static void Clear<T>(this T[] self) {
        Array.Clear(self, 0, self.Length);
    }

    /// <summary>
    /// For example, null with orElse set to -1 gives -1, and an empty array gives 0.
    /// </summary>
    public static int CountOrElse<T>(this T[] self, int orElse = 0) {
        return self == null ? orElse : self.Length;
    }

    /// <summary>
    /// Output looks like "3 [a, b, c]", as BasicExtentions.Dump gives for lists.
    /// </summary>
    public static string Dump<T>(this T[] self) {
        // For example, new[] {1, 2, 3} gives "3 [1, 2, 3]" and an empty array gives "0 []"; self
        // must not be null, since Length is read first.
        var str = new StringBuilder();
        str.Append(self.Length.ToString());
        str.Append(" [");
        str.Append(string.Join(", ", self));
        str.Append("]");
        return str.ToString();
    }
}
