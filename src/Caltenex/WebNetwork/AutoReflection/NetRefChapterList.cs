/*
 * Hands each server chapter to StageSelectRecord.current.SetChapter in list order; a null or empty
 * list changes nothing.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefChapterList
	{
		public static void Replace(List<NwoChapter> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			data.ForEach(delegate(NwoChapter nwo)
			{
				StageSelectRecord.current.SetChapter(nwo);
			});
		}
	}
}
