// Stand-in for unity-webview's WebViewObject: keeps the URL, its history, the margins and the
// visibility; renders nothing and loads nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> onJS;
	Action<string> onError;
	Action<string> onLoaded;
	readonly List<string> history = new List<string>();
	int current = -1;
	bool visibility;
	int marginLeft, marginTop, marginRight, marginBottom;

	public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
	{
		onJS = cb;
		onError = err;
		onLoaded = ld;
	}

	/// <summary>
	/// Records the URL only: Init's ld callback never fires, whereas unity-webview calls it when a
	/// page loads.
	/// </summary>
	public void LoadURL(string url)
	{
		history.RemoveRange(current + 1, history.Count - current - 1);
		history.Add(url);
		current = history.Count - 1;
	}

	public void SetVisibility(bool v)
	{
		visibility = v;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		marginLeft = left;
		marginTop = top;
		marginRight = right;
		marginBottom = bottom;
	}

	public void GoBack()
	{
		if (current > 0)
			current--;
	}

	public void GoForward()
	{
		if (current < history.Count - 1)
			current++;
	}
}
