/*
 * Maps each actor to one cut-in sprite held in a public dictionary. Null keys are ignored by every
 * method, and null sprites are ignored by Add. The first sprite added for an actor is kept until
 * Remove or Clear.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame.UI
{
	public class SkillCutInCache : System.IDisposable
	{
		// ############################################################
		#region Construct

		public Dictionary<Actor , Sprite>	actorCutInPairs = new Dictionary<Actor, Sprite>();

		#endregion




		// ############################################################
		#region Interface

		public		Sprite	Find	( Actor key )
		{
			if( null == key )
			{
				return null;
			}
			Sprite sprite = null;
			if( !actorCutInPairs.TryGetValue(key , out sprite) )
			{
				sprite = null;
			}
			return sprite;
		}

		public		bool	Contains( Actor key )
		{
			if( null == key )
			{
				return false;
			}
			return actorCutInPairs.ContainsKey(key);
		}

		public		void	Add		( Actor key , Sprite resource )
		{
			if( null == key || null == resource )
			{
				return;
			}
			// A second Add for the same actor is ignored rather than replacing the stored sprite.
			if( Contains(key) )
			{
				return;
			}
			actorCutInPairs.Add(key , resource);
		}

		public		void	Remove	( Actor key )
		{
			if( null == key )
			{
				return;
			}
			actorCutInPairs.Remove(key);
		}

		public		void	Clear	( )
		{
			actorCutInPairs.Clear();
		}

		#endregion Interface




		// ############################################################
		#region System.IDisposable implementations.

		public		void	Dispose	( )
		{
			// The dictionary is set to null afterwards, so the other methods cannot be used once
			// the cache is disposed.
			if( null != actorCutInPairs )
			{
				actorCutInPairs.Clear();
				actorCutInPairs = null;
			}
			
		}

		#endregion
	}
}
