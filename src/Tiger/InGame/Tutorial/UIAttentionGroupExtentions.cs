/*
 * Finds an attention group by name without a capturing lambda by parking the name in a static
 * field; it reports success only when the found group's name is non-empty.
 */
namespace Tiger.InGame.Tutorial
{
	public static class UIAttentionGroupExtentions
	{
		public static bool TryGetValue(this UIAttentionGroup[] groups, string name, out UIAttentionGroup dstGroup)
		{
			// ラムダ使うとガベージ増えるから退避
			FindName = name;
			dstGroup = ArrayExtentions.Find(groups, FindByName);

			return (false == dstGroup.name.IsNullOrEmpty());
		}

		private static bool FindByName(UIAttentionGroup group)
		{
			return group.name.Equals(FindName);
		}

		private static string FindName = string.Empty;
	}
}
