// Stand-in for uGUI-Hypertext's RegexHypertext: a Text that keeps its clickable patterns and calls
// a pattern's callback with the matched text when clicked. No glyphs are laid out, so a click
// anywhere on the text goes to the first pattern that matches in it.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RegexHypertext : Text, IPointerClickHandler
{
	class Entry
	{
		public Regex regex;
		public Color color;
		public Action<string> onClick;
	}

	readonly List<Entry> entries = new List<Entry>();

	public void SetClickableByRegex(string pattern, Color color, Action<string> onClick)
	{
		entries.Add(new Entry { regex = new Regex(pattern), color = color, onClick = onClick });
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		foreach (var entry in entries)
		{
			var match = entry.regex.Match(text ?? string.Empty);
			if (match.Success)
			{
				if (entry.onClick != null)
					entry.onClick(match.Value);
				return;
			}
		}
	}
}
