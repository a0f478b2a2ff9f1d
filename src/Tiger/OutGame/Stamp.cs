/*
 * Wraps one STAMPINFO record for list display and sorting. stamp_id copies the record's uid, and
 * stamp yields the image resource id, or 0 when the id is 0. Sorting looks up a comparison by name
 * in a table, which GetSorter exposes to the SortHandler base; only "IdSort" is registered.
 */
using System;
using System.Collections.Generic;
using DBaccessor;
using Message;
using PlayerStatus = Tiger.OutGame.PlayerStatus;
using SortHandler = Tiger.OutGame.SortHandler<Tiger.OutGame.Stamp>;

namespace Tiger.OutGame
{
	public class Stamp : SortHandler
	{
		public DBaccessor.STAMPINFO info;
		public uint stamp_id;
		public int count;

		public Stamp(DBaccessor.STAMPINFO info)
		{
			this.info = info;
            this.stamp_id = info.uid;
		}

		public uint stamp
		{
			get
			{
				return (stamp_id != 0) ? info.res : 0;
			}
		}

		public override string ToString()
		{
			return string.Format(@"StampInfo: stamp_id = {0}, stamp.info.uid = {1}, res = {2}, isIngame = {3}, isOutgame = {4}.",
				stamp_id, info.uid, info.res, info.isIngame, info.isOutgame);
		}

		#region ソート
		private static int CompareId(Stamp a, Stamp b)
		{
			return a.stamp_id.CompareTo(b.stamp_id);
		}

		public static int SortById(Stamp a, Stamp b)
		{
			Comparison<Stamp>[] comps =
			{
				CompareId
			};
			return BasicExtentions.MultiSort(comps, a, b);
		}

		private static Dictionary<string, Comparison<Stamp>> comparisons = new Dictionary<string, Comparison<Stamp>> {
            {"IdSort", SortById }
		};
		/// <summary>
		/// An empty or unregistered name returns null. Descending, the default, swaps the
		/// arguments. For ids 3 and 5, comp(5, 3) is positive, so 5 sorts first.
		/// </summary>
		public static Comparison<Stamp> GetComparison(string name, bool isDescending = true)
		{
			if (!string.IsNullOrEmpty(name) && comparisons.ContainsKey(name))
			{
				Comparison<Stamp> comp = comparisons[name];
				return isDescending ? (a, b) => comp(b, a) : comp;
			}

			return null;
		}

		public override Comparison<Stamp> GetSorter(string sortName, bool isDescending)
		{
			return GetComparison(sortName, isDescending);
		}
        #endregion
    }
}
