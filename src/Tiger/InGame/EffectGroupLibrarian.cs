/*
 * Works like the category index but keys each action definition uid by the group value from
 * BattleActionDef. Uids may be added more than once, Remove drops one occurrence per call, and
 * Exist looks only inside the list for the uid's own group. Lookups by group uid return the stored
 * list or null.
 */
using System;
using System.Collections.Generic;

namespace Tiger.InGame
{
	public class EffectGroupLibrarian : IFindableEffectList
	{
		Dictionary<uint, List<uint>> groupDictionary = new Dictionary<uint, List<uint>>();

		public bool Add( uint actionDefUid )
		{
			uint key = GetKeyUID( actionDefUid );
			List<uint> uidList = null;
			if ( !groupDictionary.TryGetValue( key, out uidList ) ) {
				uidList = new List<uint>();
				groupDictionary.Add( key, uidList );
			}
			uidList.Add( actionDefUid );

			return true;
		}

		public bool Remove( uint actionDefUid )
		{
			// FindList computes the same group key as Add, so a uid is only found under the group
			// it was added with.
			List<uint> uidList = FindList( actionDefUid );
			if ( uidList == null ) {
				return false;
			}
			int index = uidList.FindIndex( x => x == actionDefUid );
			if ( 0 > index ) {
				return false;
			}
			uidList.RemoveAt( index );

			return true;
		}

		public void Clear( bool isSaveValueInstances = false )
		{
			// With true, the group keys and their list objects remain with no entries; otherwise
			// everything is dropped and lookups return null.
			if ( isSaveValueInstances ) {
				foreach ( var pair in groupDictionary ) {
					pair.Value.Clear();
				}
			}
			else {
				groupDictionary.Clear();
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
			return FindListFromGroupUid( GetKeyUID( actionDefUid ) );
		}

		public List<uint> FindListFromGroupUid( uint groupUid )
		{
			List<uint> uidList = null;
			groupDictionary.TryGetValue( groupUid, out uidList );
			return uidList;
		}

		private uint GetKeyUID( uint actionDefUid )
		{
			return DBaccessor.DB.Instance.BattleActionDef.get_group( actionDefUid );
		}
	}
}
