/*
 * Defines TANKLOCATOR, a record of uid, name and a follow-ground flag read from a binary stream.
 * Its constants name uid values in two ranges, 0 to 20 and 100 to 103. AttachData reads 12 bytes:
 * the uid, a 4-byte int turned into name through accessor.GetStringUTF8, the flag byte, and three
 * discarded bytes.
 */
namespace DBaccessor
{
	using UnityEngine;
	using System;
	using System.IO;

	[System.Serializable]
	public struct TANKLOCATOR
	{

		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("ユニークID")]
		uint _uid;
		public uint uid { get{ return _uid;  } private set {_uid = value;} }
		public const uint Null = 0;
		public const uint fire01 = 1;
		public const uint fire02 = 2;
		public const uint mg_fire01 = 3;
		public const uint mg_fire02 = 4;
		public const uint mg_fire03 = 5;
		public const uint flag_link01 = 6;
		public const uint exhaust01 = 7;
		public const uint smoke01 = 8;
		public const uint hit_front = 9;
		public const uint hit_left = 10;
		public const uint hit_right = 11;
		public const uint hit_back = 12;
		public const uint hit_top = 13;
		public const uint hit_bottom = 14;
		public const uint hit_grnd_left = 15;
		public const uint hit_grnd_right = 16;
		public const uint hit_crash = 17;
		public const uint center = 18;
		public const uint hit_finish_left = 19;
		public const uint hit_finish_right = 20;
		public const uint UniqueConditionMarker = 100;
		public const uint hit_grnd_team = 101;
		public const uint hit_team = 102;
		public const uint hit_finish_team = 103;


		[UnityEngine.SerializeField]
		string _name;
		public string name { get{ return _name;  } private set {_name = value;} }
		/// <summary>
		/// Kept as the raw byte read from the record rather than as a bool.
		/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("地面を追従するか")]
		byte _isFollowGround;
		public byte isFollowGround { get{ return _isFollowGround;  } private set {_isFollowGround = value;} }

		public const int RECORD_SIZE = 0;
		public void AttachData( Stream stream, AccessorBase<TANKLOCATOR> accessor )
		{
			// The reader is left undisposed, because disposing it would close the caller's stream.
			BinaryReader bin = new BinaryReader(stream);

			_uid = bin.ReadUInt32();
			_name = accessor.GetStringUTF8(bin.ReadInt32());
			_isFollowGround = bin.ReadByte();
			// Three discarded bytes make the record 12 bytes, a multiple of 4.
			bin.ReadByte();
			bin.ReadByte();
			bin.ReadByte();
		}

	}

}
