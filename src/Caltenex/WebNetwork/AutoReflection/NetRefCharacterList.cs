/*
 * Applies server character changes to PlayerStatus.current.characterList, matching by
 * data.character_id. Respace clears the list and reuses Insert, which skips null entries. Update
 * and UpdateSingle pass the new data to SetData on the first match, and ids with no local
 * character are ignored.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefCharacterList
	{
		public static void Respace(List<NwoCharacter> data)
		{
			// Clear runs before Insert's empty check, so a null or empty list empties the
			// character list.
			PlayerStatus.current.characterList.Clear();
			Insert(data);
		}

		public static void Insert(List<NwoCharacter> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			for (int i = 0; i < data.Count; i++)
			{
				NwoCharacter nwoCharacter = data[i];
				if (nwoCharacter != null)
				{
					PlayerStatus.current.characterList.Add(new Character(nwoCharacter));
				}
			}
		}

		public static void Update(List<NwoCharacter> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			for (int i = 0; i < data.Count; i++)
			{
				NwoCharacter nwoCharacter = data[i];
				if (nwoCharacter == null)
				{
					continue;
				}
				for (int j = 0; j < PlayerStatus.current.characterList.Count; j++)
				{
					if (PlayerStatus.current.characterList[j].data.character_id == nwoCharacter.character_id)
					{
						// The existing Character instance stays in the list; only SetData receives
						// the new server object.
						PlayerStatus.current.characterList[j].SetData(nwoCharacter);
						break;
					}
				}
			}
		}

		public static void UpdateSingle(NwoCharacter data)
		{
			if (data == null)
			{
				return;
			}
			for (int i = 0; i < PlayerStatus.current.characterList.Count; i++)
			{
				if (PlayerStatus.current.characterList[i].data.character_id == data.character_id)
				{
					PlayerStatus.current.characterList[i].SetData(data);
					break;
				}
			}
		}

		/// <summary>
		/// The unsigned id is compared as a long. At most one character is removed per id.
		/// </summary>
		public static void Delete(List<long> ids)
		{
			if (ids.IsNullOrEmpty())
			{
				return;
			}
			for (int i = 0; i < ids.Count; i++)
			{
				for (int j = 0; j < PlayerStatus.current.characterList.Count; j++)
				{
					if (PlayerStatus.current.characterList[j].data.character_id == ids[i])
					{
						PlayerStatus.current.characterList.RemoveAt(j);
						break;
					}
				}
			}
		}
	}
}
