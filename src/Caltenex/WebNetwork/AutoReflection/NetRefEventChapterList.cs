/*
 * Hands each received event chapter, in order, to the current stage select record; a null or empty
 * list leaves that record untouched.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefEventChapterList
	{
		public static void Replace(List<NwoEventchapter> data)
		{
			if (data.IsNullOrEmpty<NwoEventchapter>())
			{
				return;
			}
			data.ForEach(delegate (NwoEventchapter nwo)
			{
				StageSelectRecord.current.SetEventChapter(nwo);
			});
		}
	}
}
