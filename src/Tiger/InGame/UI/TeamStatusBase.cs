/*
 * Binds a team's actors to its status slots and finds the slot that shows a given actor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame.UI
{
	public abstract class TeamStatusBase<T> : MonoBehaviour where T : CharacterStatusBase
	{
		#region inplement_section
		public T[] Member { get { return _member; } }
		public Actor[] MemberData { get; protected set; }
		public void SetMemberData( Actor[] datas )
		{
			List<Actor> list = new List<Actor>( datas );
			_targetTable = new Dictionary<Actor, T>();
			// Pads the list to 5 entries with nulls; actors beyond Member's length get no slot.
			while ( list.Count < 5 )
			{
				list.Add( null );
			}
			MemberData = list.ToArray();
			for ( int i = 0; i < Member.Length; i++ )
			{
				Actor actor = (list.Count > i) ? list[i] : null;
				Member[i].SetActorData( actor );
				if ( null != actor )
				{
					// Dictionary.Add throws if the same actor appears twice.
					_targetTable.Add( actor, Member[i] );
				}
			}
		}
		public T FindTarget( Actor actor )
		{
			// Null or unbound actors return null.
			if ( null == actor || !_targetTable.TryGetValue( actor, out var target ) )
			{
				return null;
			}
			return target;
		}

		public abstract void Initialize();
		#endregion
		#region member_value
		protected T[] _member;
		protected Dictionary<Actor, T> _targetTable;
		#endregion
	}
}
