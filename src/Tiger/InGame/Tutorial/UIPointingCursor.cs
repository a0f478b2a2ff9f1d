/*
 * Manages pooled pointing-cursor markers for UI elements. Copies of a template RectTransform are
 * created under this object, then parented onto target elements at a corner or edge with a
 * matching rotation. Detach hides them and returns them here. Attach and Detach both check
 * IsValid, so Initialize must succeed before either does anything. Calling Initialize again
 * destroys every pooled copy and starts over.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame.Tutorial
{
	public class UIPointingCursor : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("カーソル用オブジェクト")]
		private RectTransform cursorImage = null;

		/// <summary>
		/// Pool of copies: an active copy is in use and an inactive one is free. The field is null
		/// until Initialize.
		/// </summary>
		private List<RectTransform> images = null;
		private bool isInitialized = false;

		public bool IsValid
		{
			get
			{
				return (null != cursorImage && isInitialized);
			}
		}

		public void Initialize()
		{
			if (null == cursorImage)
			{
				return;
			}
			// Destroys copies from an earlier initialization so that re-initializing does not
			// leave them behind.
			Dispose();

			images = new List<RectTransform>();

			// 画像を生成したら非表示にしておく
			var image = AddInstance();
			image.gameObject.SetActive(false);
			isInitialized = true;
		}

		public void Initialize(RectTransform cursorObject)
		{
			if (null == cursorObject)
			{
				return;
			}
			cursorImage = cursorObject;

			Initialize();
		}
			
		private void OnDestroy()
		{
			Dispose();
			cursorImage = null;
		}

		/// <summary>
		/// カーソルを付ける
		/// </summary>
		public void Attach(RectTransform[] to, UIAttentionCursorPosition position)
		{
			if (false == IsValid)
			{
				return;
			}

			// Each target gets its own cursor copy.
			for (int i = 0; i < to.Length; ++i) {
				Attach(to[i], position);
			}
		}

		/// <summary>
		/// カーソルを付ける
		/// </summary>
		public void Attach(RectTransform to, UIAttentionCursorPosition direction)
		{
			if (false == IsValid)
			{
				return;
			}
			if (UIAttentionCursorPosition.None == direction)
			{
				return;
			}
			// x and y are the local position and z is the rotation angle in degrees, packed into
			// one Vector3.
			var xyz = GetLocalPositionXYAndEulerZ(to, direction);
			var image = GetBlankInstance();
			if (null != image)
			{
				// SetParent with worldPositionStays false makes the position below relative to the
				// target's own rect.
				image.transform.SetParent(to, false);
				image.transform.localPosition = (Vector2)xyz;

				// Keeps the copy's existing x and y rotation and replaces only the z angle.
				var angle = image.transform.localRotation.eulerAngles;
				angle.z = xyz.z;
				image.transform.localRotation = Quaternion.Euler(angle);
			}
		}

		/// <summary>
		/// カーソルを直す
		/// </summary>
		public void Detach()
		{
			if (false == IsValid)
			{
				return;
			}
			for (int i = 0; i < images.Count; ++i)
			{
				if (images [i].gameObject.activeSelf)
				{
					images [i].gameObject.SetActive(false);
					// Parenting back under this object means a later destruction of the target
					// does not take the pooled copy with it.
					images [i].transform.SetParent(transform, false);
				}
			}
		}

		private RectTransform GetBlankInstance()
		{
			// Reuses the first inactive copy and activates it; a new copy is made and added to the
			// pool only when every copy is in use.
			for (int i = 0; i < images.Count; ++i)
			{
				if (images [i].gameObject.activeSelf)
				{// 表示中はスキップ
					continue;
				}

				images [i].gameObject.SetActive(true);
				return images [i];
			}

			// blankがなかったので増やして返す
			var newImage = AddInstance();
			images.Add(newImage);

			return newImage;
		}

		private RectTransform AddInstance()
		{
			if (null == cursorImage)
			{
				return null;
			}
			// Returns null when there is no template, and Attach checks for that.
			return Instantiate(cursorImage, transform);
		}

		private Vector3 GetLocalPositionXYAndEulerZ(RectTransform to, UIAttentionCursorPosition direction)
		{
			// Corner positions sit exactly on the rect's corner, while CenterTop is raised by half
			// the cursor height. E.g. a rect with xMin -50, xMax 50 and yMax 20, and a cursor 40
			// high, gives (0, 40) with a 180 degree turn.
			var rect = to.rect;
			switch (direction)
			{
			case UIAttentionCursorPosition.None:
				return Vector3.zero;
			case UIAttentionCursorPosition.LeftTop:
				return new Vector3(rect.xMin, rect.yMax, 315.0f);
			case UIAttentionCursorPosition.CenterTop:
				return new Vector3(rect.width / 2.0f + rect.xMin, rect.yMax + cursorImage.rect.height / 2.0f, 180.0f);
			case UIAttentionCursorPosition.RightTop:
				return new Vector3(rect.xMax, rect.yMax, 135.0f);
			case UIAttentionCursorPosition.LeftDown:
				return new Vector3(rect.xMin, rect.yMin, 225.0f);
			case UIAttentionCursorPosition.RightDown:
				return new Vector3(rect.xMax, rect.yMin, 45.0f);
			}
			return Vector3.zero;
		}

		private void Dispose()
		{
			if (null != images)
			{
				for (int i = 0; i < images.Count; ++i)
				{
					if (null != images[i])
					{
						GameObject.Destroy(images[i].gameObject);
					}
				}
				images.Clear();
				images = null;
			}
			// Clearing the flag makes IsValid false until the next Initialize.
			isInitialized = false;
		}
	}
}
