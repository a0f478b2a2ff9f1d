/*
 * Holds one challenge's uid, cleared flag and reward uid as Unity-serialized fields, and resolves
 * its display text lazily through the database and message lookup.
 */
using DBaccessor;
using Message;
using UnityEngine;

namespace Tiger.OutGame {
	[System.Serializable]
	public class Challenge {
		[SerializeField]
		uint	_uid;
		[SerializeField]
		bool	_isCleared;
		[SerializeField]
		uint	_rewardUid;
		[SerializeField]
		string	_text;

		public Challenge( uint challengeUid, uint rewardUid, bool isCleared=false ) {
			_uid = challengeUid;
			_rewardUid = rewardUid;
			_isCleared = isCleared;
		}

		public uint		Uid { get { return _uid; } }
		public bool		IsCleared { get { return _isCleared; } }
		public uint		RewardUid { get { return _rewardUid; } }
		public bool		IsValid { get { return _uid != 0; } }
		public string	Text {
			get {
				// Text is looked up only while _text is null or empty, then kept; with uid 0 it is
				// set empty and the database is never queried.
				if ( string.IsNullOrEmpty( _text ) ) {
					if ( _uid != 0 ) {
						uint mesUid = DB.Instance.ChallengeInfo.get_detail( _uid );

						_text = MessageManager.Instance.GetMessage( mesUid );
					} else {
						_text = string.Empty;
					}
				}
				return _text;
			}
		}
	}
}
