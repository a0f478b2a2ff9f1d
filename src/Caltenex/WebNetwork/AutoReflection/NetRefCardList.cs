/*
 * Applies server card changes to PlayerStatus.current.cardList, matching cards by data.id. Respace
 * clears the list and then reuses Insert. Update and UpdateSingle replace the data object of the
 * first card with the same id, and Delete and DeleteSingle remove the first match per id. Ids with
 * no local card are ignored, so updates never add cards.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefCardList
	{
		public static void Respace(List<NwoCard> data)
		{
			// Clearing happens before Insert's empty check, so a null or empty list leaves the
			// player with no cards.
			PlayerStatus.current.cardList.Clear();
			Insert(data);
		}

		public static void Insert(List<NwoCard> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			for (int i = 0; i < data.Count; i++)
			{
				PlayerStatus.current.cardList.Add(new Card(data[i]));
			}
		}

		public static void Update(List<NwoCard> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			for (int i = 0; i < data.Count; i++)
			{
				NwoCard nwoCard = data[i];
				if (nwoCard == null)
				{
					continue;
				}
				for (int j = 0; j < PlayerStatus.current.cardList.Count; j++)
				{
					if (PlayerStatus.current.cardList[j].data.id == nwoCard.id)
					{
						PlayerStatus.current.cardList[j].data = nwoCard;
						break;
					}
				}
			}
		}

		public static void UpdateSingle(NwoCard data)
		{
			if (data == null)
			{
				return;
			}
			for (int i = 0; i < PlayerStatus.current.cardList.Count; i++)
			{
				if (PlayerStatus.current.cardList[i].data.id == data.id)
				{
					PlayerStatus.current.cardList[i].data = data;
					break;
				}
			}
		}

		public static void Delete(List<long> ids)
		{
			if (ids.IsNullOrEmpty())
			{
				return;
			}
			for (int i = 0; i < ids.Count; i++)
			{
				for (int j = 0; j < PlayerStatus.current.cardList.Count; j++)
				{
					if (PlayerStatus.current.cardList[j].data.id == ids[i])
					{
						// The break stops the inner loop right after RemoveAt, so the shifted
						// index j is not reused and at most one card per id is removed. An id
						// listed twice removes two cards if two exist.
						PlayerStatus.current.cardList.RemoveAt(j);
						break;
					}
				}
			}
		}

		public static void InsertSingle(NwoCard data)
		{
			if (data != null)
			{
				PlayerStatus.current.cardList.Add(new Card(data));
			}
		}

		public static void DeleteSingle(long id)
		{
			for (int i = 0; i < PlayerStatus.current.cardList.Count; i++)
			{
				if (PlayerStatus.current.cardList[i].data.id == id)
				{
					PlayerStatus.current.cardList.RemoveAt(i);
					break;
				}
			}
		}
	}
}
