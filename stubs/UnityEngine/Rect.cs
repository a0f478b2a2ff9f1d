// Stand-in for UnityEngine.Rect, RectOffset and Ray.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		float m_XMin;
		float m_YMin;
		float m_Width;
		float m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

		public static Rect zero { get { return new Rect(0f, 0f, 0f, 0f); } }

		public float x { get { return m_XMin; } set { m_XMin = value; } }
		public float y { get { return m_YMin; } set { m_YMin = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		public Vector2 position
		{
			get { return new Vector2(m_XMin, m_YMin); }
			set { m_XMin = value.x; m_YMin = value.y; }
		}

		/// <summary>
		/// Internal and read-only here, while Unity's Rect.size is public and settable.
		/// </summary>
		internal Vector2 size { get { return new Vector2(m_Width, m_Height); } }

		public float xMin
		{
			get { return m_XMin; }
			set { float max = xMax; m_XMin = value; m_Width = max - m_XMin; }
		}

		public float yMin
		{
			get { return m_YMin; }
			set { float max = yMax; m_YMin = value; m_Height = max - m_YMin; }
		}

		public float xMax
		{
			get { return m_XMin + m_Width; }
			set { m_Width = value - m_XMin; }
		}

		public float yMax
		{
			get { return m_YMin + m_Height; }
			set { m_Height = value - m_YMin; }
		}

		public void Set(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	[Serializable]
	public class RectOffset
	{
		[SerializeField] int m_Left;
		[SerializeField] int m_Right;
		[SerializeField] int m_Top;
		[SerializeField] int m_Bottom;

		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }

		public int left { get { return m_Left; } set { m_Left = value; } }
		public int right { get { return m_Right; } set { m_Right = value; } }
		public int top { get { return m_Top; } set { m_Top = value; } }
		public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
		public int horizontal { get { return m_Left + m_Right; } }
		public int vertical { get { return m_Top + m_Bottom; } }
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
	}
}
