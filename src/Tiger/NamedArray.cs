/*
 * Attributes that carry labels for serialized array elements. The names can be given outright, or
 * as one prefix numbered from an origin, or through an enum type.
 */
using System;
using UnityEngine;

namespace Tiger
{
	/// <summary>
	/// 名前付き配列（Attribute）
	/// </summary>
	public class NamedArrayAttribute : PropertyAttribute
	{
		public readonly string[] names;
		/// <summary>
		/// A value of -1 selects the explicit-names mode. The second constructor sets an origin for
		/// the numbered mode.
		/// </summary>
		public readonly int origin = -1;

		public NamedArrayAttribute(params string[] names)
		{
			this.names = names;
		}

		public NamedArrayAttribute(string name, int origin)
		{
			this.names = new[] { name };
			this.origin = origin;
		}

		/// <summary>
		/// In explicit mode the index reads names directly. In numbered mode ("Slot", 1) with index
		/// 2 gives "Slot 3".
		/// </summary>
		public string GetName(int index)
		{
			if (origin < 0) {
				return names[index];
			} else {
				return string.Format("{0} {1}", names[0], origin + index);
			}
		}
	}

	/// <summary>
	/// 名前付き配列（Attribute）
	/// </summary>
	public class EnumArrayAttribute : PropertyAttribute
	{
		public readonly Type enumType;

		public EnumArrayAttribute(Type enumType)
		{
			this.enumType = enumType;
		}
	}
}
