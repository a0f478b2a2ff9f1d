	/*
	 *	This is an auto-generated code.
	 */

	using System;
	using System.IO;
	using UnityEngine;

	namespace DBaccessor
	{

[Serializable]
		public struct PARTIALMAINTENANCEDEF
		{
			[SerializeField, Tooltip("UID"), ]
			private UInt32 _uid;
			public UInt32 uid { get { return _uid; } private set { _uid = value; } }

			/// <summary>
			/// These uid values must match the feature rows in the maintenance table.
			/// </summary>
			public const UInt32 Gasha = 1;
			public const UInt32 Club = 2;
			public const UInt32 CashPointShop = 3;

			public const int RECORD_SIZE = 0;

			public void AttachData(Stream stream, AccessorBase<PARTIALMAINTENANCEDEF> accessor) {
				BinaryReader bin = new BinaryReader(stream);
				_uid = bin.ReadUInt32();
			}

		} /* end of struct definition */

	} // end of namespace DBaccessor
