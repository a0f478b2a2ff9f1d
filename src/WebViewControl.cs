/*
 * Hosts a native WebViewObject fitted over this object's RectTransform. Start creates the view,
 * derives screen-pixel margins from the transform's on-screen corners and applies them. It then
 * opens an http URL directly, or copies a local page out of streaming assets and loads the copy.
 * Navigation and margin methods do nothing until the view exists, and closing destroys the view
 * and this component.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;

public class WebViewControl : MonoBehaviour {
	public string url;
	public Text status;
	private WebViewObject webViewObject;
	private GameObject sampleObject;
	public RectOffset margin = new RectOffset();

	// Use this for initialization
	IEnumerator Start () {
		webViewObject = gameObject.AddComponent<WebViewObject> ();
		Debug.Log ("Start: " + webViewObject);
		// The three callbacks only log messages from page script, errors and load completion.
		webViewObject.Init(
			(msg) => {
				Debug.Log (string.Format ("CallFromJS[{0}]", msg));
			},
			false,
			string.Empty,
			(msg) => {
				Debug.Log (string.Format ("CallOnError[{0}]", msg));
			},
			(msg) => {
				Debug.Log (string.Format ("CallOnLoaded[{0}]", msg));
			},
            true
        );
		margin = GetMargin ();
		SetMargin (margin);
		webViewObject.SetVisibility(true);

		// Any URL not starting with http is treated as a path under streaming assets.
		if (this.url.StartsWith ("http")) {
			OpenURL (this.url);
		} else {
			string[] exts = { ".jpg", ".html" }; // should be lower case
			foreach (var ext in exts) {
				// For "help/a.html" this copies "help/a.jpg" first and then "help/a.html". The
				// loop breaks after loading the html, so the jpg's copy must precede it.
				var url = this.url.Replace(".html", ext);
	            var src = System.IO.Path.Combine(Application.streamingAssetsPath, url);
	            var dst = System.IO.Path.Combine(Application.persistentDataPath, url);
	            byte[] result = null;

				// On platforms where streaming assets sit behind a URL scheme, the file cannot be
				// read with File and is fetched through WWW instead.
				if (src.Contains("://")) {
					var mHeaders = new Dictionary<string, string>();
					var www = new WWW(src, null, mHeaders);
					yield return www;
					result = www.bytes;
				} else {
					result = System.IO.File.ReadAllBytes(src);
				}
				System.IO.File.WriteAllBytes(dst, result);
				if (ext == ".html") {
					// Loads the persistent copy, with spaces escaped as %20.
					webViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
					break;
				}
			}
		}
		yield break;
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void CreateSample() {
		var image = CreateStretchObject<Image>("Image", transform);
		image.color = Color.cyan;
		var text = CreateStretchObject<Text>("Text", image.transform);
		text.text = "WebView: " + margin;

		var font = Resources.GetBuiltinResource<Font>("Arial.ttf");
		text.font = (Font)font;
		text.fontSize = 30;
		sampleObject = image.gameObject;
	}

	/// <summary>
	/// Zero anchors to one and zero sizeDelta make the new child fill its parent.
	/// </summary>
	T CreateStretchObject<T>(string name, Transform parent) {
		var gameObject = new GameObject (name, typeof(RectTransform), typeof(T));
		gameObject.transform.SetParent (parent, false);
		var childRectTransform = (RectTransform)gameObject.GetComponent (typeof(RectTransform));
		childRectTransform.anchorMin = Vector2.zero;
		childRectTransform.anchorMax = Vector2.one;
		childRectTransform.sizeDelta = Vector2.zero;
		return gameObject.GetComponent<T> ();
	}

    public void OpenURL (string url)
    {
		if (webViewObject == null) {
			return;
		}
		this.url = url;
		// 現在時刻（1970/1/1からの秒数）取得
		var start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		// Appends "?t=" plus whole seconds elapsed since 1970 by local time, so the URL changes
		// each second.
		url = url + "?t=" + (long)(DateTime.Now - start).TotalSeconds;
		// 確認用にログ表示
		Debug.Log("url: "+ url);
		webViewObject.LoadURL (url.Replace (" ", "%20"));
 	}

	static RectOffset GetMargin(Transform content) {
		var rectTransform = content.GetComponent<RectTransform> ();
		var canvas = content.root.GetComponent<Canvas> ();
		Debug.LogFormat("GetMargin: {0}, {1}, {2}", rectTransform, canvas, Camera.main);
		var adjustRect = RectTransformUtility.PixelAdjustRect (rectTransform, canvas);
		Debug.LogFormat ("adjustRect: {0}, {1}, (width:{2}, height:{3})", canvas.scaleFactor, adjustRect, Screen.width, Screen.height);

		var corners = new Vector3[4];
		rectTransform.GetWorldCorners (corners);

		// Corner 0 is bottom-left and corner 2 is top-right.
		var left = corners [0];
		var right = corners [2];

		var lCorners = Camera.main.WorldToScreenPoint (left);
		var rCorners = Camera.main.WorldToScreenPoint (right);
		// Screen y grows upward, so t here is really the bottom gap and b the top gap. RectOffset
		// takes left, right, top, bottom, which puts b into top. For example, on a 1080x1920
		// screen with corners at (100,200) and (980,1700), the result is left 100, right 100, top
		// 220, bottom 200.
		var l = (int)lCorners.x;
		var t = (int)lCorners.y;
		var r = (int)(Screen.width - rCorners.x);
		var b = (int)(Screen.height - rCorners.y);

		var margin = new RectOffset (l, r, b, t);
		Debug.LogFormat ("margin: {0}", margin);
		return margin;
	}

	public RectOffset GetMargin() {
		return GetMargin (transform);
	}

	public void SetMargin(RectOffset margin) {
		SetMargins (margin.left, margin.top, margin.right, margin.bottom);
	}

	public void SetMargins(int left, int top, int right, int bottom) {
		if (webViewObject == null) {
			return;
		}
		webViewObject.SetMargins (left, top, right, bottom);
	}

	public void GoForward() {
		if (webViewObject == null) {
			return;
		}
		webViewObject.GoForward ();
	}

	public void GoBack() {
		if (webViewObject == null) {
			return;
		}
		webViewObject.GoBack ();
	}

	public void OnClose() {
		StartCoroutine (Closing ());
	}

	IEnumerator Closing() {
		// Waits for Start to have created the view before tearing down.
		while (webViewObject == null) {
			yield return null;
		}
		OnDestroy ();
	}

	private void OnDestroy() {
		if (webViewObject != null) {
			// Nulled so the guarded methods become no-ops afterwards.
			Destroy (webViewObject);
			webViewObject = null;
		}
		Destroy (sampleObject);
		Destroy (this);
	}
}
