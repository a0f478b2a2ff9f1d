/*
 * Extension and helper methods for Unity transforms, toggles, components, component arrays,
 * comparisons, time values and lists. The toggle helpers build on the FindFirst child search. The
 * relative-time and date formatters share the private GetMessage, which fetches localized text
 * from the message manager and yields an empty string until that manager and its text group are
 * ready.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Globalization;

/// <summary>
/// C# 標準にある型に対する拡張クラス
/// </summary>
public static class BasicExtentions{
    // 子オブジェクトを探索し名前が一致する最初のオブジェクトを返す
    public static T FindFirst<T>(this Transform self, string name) where T : Component {
        // GetComponentsInChildren also includes components on self's own GameObject and skips
        // inactive objects, so the first match in hierarchy order wins, and null means no match.
        var list = self.gameObject.GetComponentsInChildren<T>();
        var ret = list.Find(c => c.name == name);
        return ret;
    }
    public static Transform FindFirst(this Transform self, string name) {
        return FindFirst<Transform>(self, name);
    }

    /// <summary>
    /// Builds the path from the leaf upward by prepending each parent, so C under B under A gives
    /// "/A/B/C".
    /// </summary>
    public static string GetPath(this Transform self){
        var path = new StringBuilder();
        path.Append("/" + self.name);
        var parent = self.parent;
        while (parent != null) {
            path.Insert(0, "/" + parent.name);
            parent = parent.parent;
        }
        return path.ToString();
    }
    public static Toggle ActiveToggleFirst(this ToggleGroup self) {
        return self.ActiveToggles().FirstOrDefault();
    }
    public static string GetText(this Toggle self){
        // Any failure, such as a missing graphic or no Text below it, is rethrown as
        // NullReferenceException naming the toggle, with the original as inner exception.
        try {
            return self.graphic.GetComponentInChildren<Text>().text;
		}
		catch (Exception err){
            throw new NullReferenceException("テキストが見つかりません: " + self, err);
		}
    }

    public static string GetToggleText(this ToggleGroup group, string name){
        var tgl = group.transform.FindFirst<Toggle>(name);
        // A missing toggle only logs a warning and returns null, so callers must handle null.
        if(tgl == null){
            Debug.LogWarning("Toggleが見つかりません: " + name, group);
            return null;
        }
        return tgl.GetText();
    }
    /// <summary>
    /// 指定名に一致するToggleだけをONにする
    /// </summary>
    public static void NotifyToggleOn(this ToggleGroup group, string name){
        // Every toggle below the group is assigned, so a name that matches nothing turns all of
        // them off, and same-named toggles all turn on.
        group.transform.GetComponentsInChildren<Toggle>().ForEach(tgl => tgl.isOn = tgl.name == name);
    }

    public static T AddOnceComponent<T>(this GameObject self)
        where T : Component {
        // Reuses an existing component, so repeated calls never add a second one.
        var result = self.GetComponent(typeof(T));
        if(result == null){
            result = self.AddComponent(typeof(T));
        }
        return result as T;
    }
    public static T GetComponent<T>(this GameObject[] self)
        where T : Component {
        // Returns T from the first GameObject in array order that has one; an empty array gives
        // null.
        foreach(var t in self){
            T ret = t.GetComponent<T>();
            if(ret != null){
                return ret;
            }
        }
        return null;
    }

    public static string[] GetNames(this Component[] self) {
        return self.Select(a => a.name).ToArray();
    }
    public static void SetActive(this MonoBehaviour[] self, bool isActive){
        if(self == null){
            return;
        }
        self.ForEach(a => a.gameObject.SetActive(isActive));
    }

    public static string Dump<T>(this List<T> self)
        where T : Component {
        var str = new StringBuilder();
        // Output looks like "3 [a, b, c]"; an empty list gives "0 []".
        str.Append(self.Count.ToString());
        str.Append(" [");
        for(var i = 0;i < self.Count;++i){
            var t = self[i];
            if(i == 0){
                str.Append(t.name);
            }
            else{
                str.Append(", ");
                str.Append(t.name);
            }
        }
        str.Append("]");
        return str.ToString();
    }

    public static float SinTime(this float t, float min, float max) {
        float a = max - min;
        // Shifts sine from -1..1 into min..max: for t=0, min=2, max=6 it gives (0+1)*4*0.5+2 = 4.
        return (Mathf.Sin(t) + 1.0f) * a * 0.5f + min;
    }
    public static float CosTime(this float t, float min, float max) {
        float a = max - min;
        // Same mapping with cosine, so t=0, min=2, max=6 gives 6.
        return (Mathf.Cos(t) + 1.0f) * a * 0.5f + min;
    }


    /// <summary>
    /// 配列のソートを複数条件で行うための集約関数
    /// </summary>
    public static int MultiSort<T>(T a, T b, params Comparison<T>[] multi){
        return multi.MultiSort(a, b);
    }

    public static int MultiSort<T>(this Comparison<T>[] multi, T a, T b){
        var result = 0;
        // Each comparison acts only as a tie-breaker for the ones before it; an empty array
        // returns 0, meaning equal.
        foreach(var m in multi){
            result = m(a, b);
            if(result != 0){
                break;
            }
        }
        return result;
    }

    public static String ToRelativeTime(this TimeSpan time) {
        // The casts truncate, so 365.9 days still takes the days branch; negative spans fall
        // through to the last branch.
        if ((int)time.TotalDays > 365) {
            return GetMessage(12975);
        } else if ((int)time.TotalDays > 0) {
            return GetMessage(12976, (int)time.TotalDays);
        } else if ((int)time.TotalHours > 0) {
            return GetMessage(12977, (int)time.TotalHours);
        } else if (time.TotalMinutes >= 1) {
            return GetMessage(12978, (int)time.TotalMinutes);
        } else {
            return GetMessage(12979);
        }
    }

    public static String ToShortDateTime(this DateTime time) {
        CultureInfo ci = new CultureInfo("ja-JP");
        // If GetMessage returns an empty string, DateTime.ToString uses its general "G" format
        // instead.
        return time.ToString(GetMessage(12981), ci);
    }

    public static String ToLongDateTime(this DateTime time) {
        CultureInfo ci = new CultureInfo("ja-JP");
        return time.ToString(GetMessage(12982), ci);
    }

    /// <summary>
    /// 標準のMathfでは上手く出来なかったので整数値を => +1する時はrepeat(1, max)
    /// </summary>
    public static int Repeat(this int value, int t, int length){
        // Wraps into 0..length-1: value 4, t 1, length 5 gives 0; value 0, t -1 gives 4.
        return (int)Mathf.Repeat(value + t, length);
    }
    public static void Swap<T>(ref T lhs, ref T rhs) {
        T temp;
        temp = lhs;
        lhs = rhs;rhs = temp;
    }

    /// <summary>
    /// 文字列が null もしくは Empty かを判定
    /// </summary>
    public static bool IsNullOrEmpty(this string self){
        return string.IsNullOrEmpty(self);
    }

    /// <summary>
    /// 条件に一致する要素を外に出し
    /// リストから除外する
    /// </summary>
    public static List<T> PickOutAll<T>(ref List<T> list, Predicate<T> match) {
        // Null or empty input returns null, not an empty list.
        if (list.IsNullOrEmpty()) { return null; }

        var result = list.FindAll(match);
        // リストから除外
        list.RemoveAll(match);
        return result;
    }

    /// <summary>
    /// 指定インデックスの要素を外に出し
    /// リストから除外する
    /// </summary>
    public static T PickOutSingle<T>(ref List<T> list, int index){
        if (list.IsNullOrEmpty()) { return default(T); }
        // An out-of-range index returns default(T) and leaves the list unchanged.
        if (index < 0 || index >= list.Count) { return default(T); }

        var ret = list[index];
        list.Remove(ret);
        return ret;
    }

    private static string GetMessage(uint msgId, params object[] args) {
        // Returns empty instead of failing when the manager is absent or the text group has not
        // loaded.
        if (Message.MessageManager.Instance == null || !Message.MessageManager.Instance.IsReadyGroup(DBaccessor.MESSAGEGROUP.Defs.OutGameText)) { return string.Empty; }
        return Message.MessageManager.Instance.GetMessage(msgId, args);
    }
}
