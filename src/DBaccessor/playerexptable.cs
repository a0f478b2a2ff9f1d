	/*
	 *	This is an auto-generated code.
	 */

	using System;
	using System.IO;
	using UnityEngine;

	namespace DBaccessor
	{

/// <summary>
/// Each record reads six 32-bit values back to back, 24 bytes: a UInt32 uid followed by five signed
/// Int32 values.
/// </summary>
[Serializable]
		public struct PLAYEREXPTABLE
		{
			/// <summary>
			/// Per the tooltip, the uid of this record is a player level number.
			/// </summary>
			[SerializeField, Tooltip("Playerのレベル"), ]
			private UInt32 _uid;
			public UInt32 uid { get { return _uid; } private set { _uid = value; } }


			[SerializeField, Tooltip("レベルアップに必要な経験値"), ]
			private Int32 _NextExp;
			public Int32 NextExp { get { return _NextExp; } private set { _NextExp = value; } }


			[SerializeField, Tooltip("累計の経験値"), ]
			private Int32 _SumExp;
			public Int32 SumExp { get { return _SumExp; } private set { _SumExp = value; } }


			[SerializeField, Tooltip("スタミナ(出撃チケット)"), ]
			private Int32 _Stamina;
			public Int32 Stamina { get { return _Stamina; } private set { _Stamina = value; } }


			[SerializeField, Tooltip("フォロー上限数"), ]
			private Int32 _FollowLimit;
			public Int32 FollowLimit { get { return _FollowLimit; } private set { _FollowLimit = value; } }


			[SerializeField, Tooltip("フォロワー上限数"), ]
			private Int32 _FollowerLimit;
			public Int32 FollowerLimit { get { return _FollowerLimit; } private set { _FollowerLimit = value; } }


			public const int RECORD_SIZE = 0;

			/// <summary>
			/// Reads in declared order from the stream's current position, so the caller must seek
			/// to the record's start first.
			/// </summary>
			public void AttachData(Stream stream, AccessorBase<PLAYEREXPTABLE> accessor) {
				BinaryReader bin = new BinaryReader(stream);
				_uid = bin.ReadUInt32();
				// NextExp and the following fields are read as signed Int32, so a stored value
				// above 2,147,483,647 comes back negative.
				_NextExp = bin.ReadInt32();
				_SumExp = bin.ReadInt32();
				_Stamina = bin.ReadInt32();
				_FollowLimit = bin.ReadInt32();
				_FollowerLimit = bin.ReadInt32();
			}

		} /* end of struct definition */
	} // end of namespace DBaccessor
