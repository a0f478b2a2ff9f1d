// Stand-in for UnityEngine.UI.Text: keeps the text and its settings; the preferred size is measured
// from the characters and lines at the font size.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public Font font { get; set; }

		public int fontSize { get; set; } = 14;

		public FontStyle fontStyle { get; set; }

		public TextAnchor alignment { get; set; }

		public float lineSpacing { get; set; } = 1f;

		public bool supportRichText { get; set; } = true;

		public bool resizeTextForBestFit { get; set; }

		public HorizontalWrapMode horizontalOverflow { get; set; }

		public VerticalWrapMode verticalOverflow { get; set; }

		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in m_Text.Split('\n'))
					longest = Mathf.Max(longest, line.Length);
				return longest * fontSize;
			}
		}

		public virtual float preferredHeight
		{
			get { return m_Text.Split('\n').Length * fontSize * lineSpacing; }
		}
	}
}
