// Stand-in for UnityEngine.UI.Text: keeps the text and its settings; the preferred size is measured
// from its lines at the font size and line spacing.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public Font font { get; set; }

		public int fontSize { get; set; } = 14;

		public TextAnchor alignment { get; set; }

		public float lineSpacing { get; set; } = 1f;

		public VerticalWrapMode verticalOverflow { get; set; }

		public float preferredHeight
		{
			get { return m_Text.Split('\n').Length * fontSize * lineSpacing; }
		}
	}
}
