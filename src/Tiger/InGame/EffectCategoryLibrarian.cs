/*
 * Indexes action definition uids into lists keyed by the processor value that BattleActionDef
 * returns for each uid, so all uids sharing that value can be found together. Add appends to the
 * key's list, creating the list on first use, and accepts duplicates; Remove takes out the first
 * matching entry. FindList hands back the stored list itself, or null when the key was never added
 * or the dictionary was fully cleared.
 */
using System.Collections.Generic;

namespace Tiger.InGame{
	public class EffectCategoryLibrarian : IFindableEffectList
	{
		Dictionary<uint, List<uint>> categoryDictionary = new Dictionary<uint, List<uint>>();
		public bool Add( uint actionDefUid )
		{
			uint key = GetKeyUID( actionDefUid );
			List<uint> uidList = null;
			if ( !categoryDictionary.TryGetValue( key, out uidList ) ) {
				uidList = new List<uint>();
				categoryDictionary.Add( key, uidList );
			}
			uidList.Add( actionDefUid );

			return true;
		}

		public bool Remove( uint actionDefUid )
		{
			uint key = GetKeyUID( actionDefUid );
			List<uint> uidList = null;
			if ( !categoryDictionary.TryGetValue( key, out uidList ) ) {
				return false;
			}
			// Only the first occurrence is removed, and a list emptied this way stays in the
			// dictionary.
			int index = uidList.FindIndex( x => x == actionDefUid );
			if ( 0 > index ) {
				return false;
			}
			uidList.RemoveAt( index );

			return true;
		}

		public void Clear( bool isSaveValueInstances = false )
		{
			// Passing true empties each list but keeps the keys, so lists already returned by
			// FindList stay attached and later lookups get empty lists instead of null.
			if ( isSaveValueInstances ) {
				foreach ( var pair in categoryDictionary ) {
					pair.Value.Clear();
				}
			}
			else {
				categoryDictionary.Clear();
			}
		}

		public bool Exist( uint actionDefUid )
		{
			List<uint> uidList = FindList( actionDefUid );
			if ( uidList == null ) {
				return false;
			}
			return uidList.Contains( actionDefUid );
		}

		public List<uint> FindList( uint actionDefUid )
		{
			return FindListFromCategoryUid( GetKeyUID( actionDefUid ) );
		}

		public List<uint> FindListFromCategoryUid( uint categoryUid )
		{
			List<uint> uidList = null;
			categoryDictionary.TryGetValue( categoryUid, out uidList );
			return uidList;
		}

		private uint GetKeyUID( uint actionDefUid )
		{
			return DBaccessor.DB.Instance.BattleActionDef.get_processor( actionDefUid );
		}
	}
}
