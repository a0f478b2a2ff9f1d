/*
 * Describes how a CARDEVOLUTION record is read from a stream: six material entries, each a UInt32
 * Material, a Count byte and three padding bytes, followed by an Int32 coin amount, 52 bytes in
 * all.
 */
using System;


using System.IO;

using System.Runtime.InteropServices;			// MarshalAs を使うために必要

using UnityEngine;

namespace DBaccessor
{
	[Serializable]
	public struct CARDEVOLUTION_MATERIALLIST
	{


		[SerializeField]
		[TooltipAttribute("素材1")]
		public uint Material;

		[SerializeField]
		[TooltipAttribute("素材1個数")]
		public byte Count;


		public void AttachData( BinaryReader bin, AccessorBase<CARDEVOLUTION> accessor )
		{
			Material = bin.ReadUInt32();
			Count = bin.ReadByte();
			bin.ReadByte();
			bin.ReadByte();
			bin.ReadByte();
		}

	}


	[Serializable]
	public struct CARDEVOLUTION
	{




		[SerializeField]
		[TooltipAttribute("素材リスト")]
		[MarshalAs (UnmanagedType.ByValArray, SizeConst=MATERIALLIST_NUMBER)]
		private CARDEVOLUTION_MATERIALLIST[] _MaterialList;

		[SerializeField]
		[TooltipAttribute("ゲーム内通貨")]
		private int _Coin;




		public CARDEVOLUTION_MATERIALLIST[] MaterialList
		{
			get
			{
				return _MaterialList;
			}
			private set
			{
				_MaterialList = value;
			}
		}

		public int Coin
		{
			get
			{
				return _Coin;
			}
			private set
			{
				_Coin = value;
			}
		}



		// accessor
		public void AttachData( Stream stream, AccessorBase<CARDEVOLUTION> accessor )
		{
			BinaryReader bin = new BinaryReader(stream);

			_MaterialList = new CARDEVOLUTION_MATERIALLIST[6];
			for (var i = 0; i < 6; i++)
			{
				// Calling AttachData on an array element mutates that element in place. The same
				// call on a List element would fill a copy and lose the data.
				_MaterialList[i].AttachData(bin, accessor);
			}
			// Coin follows the six 8-byte entries, at byte 48.
			_Coin = bin.ReadInt32();
		}


		public const int MATERIALLIST_NUMBER = 6;
		public const int RECORD_SIZE = 0;

	}
}
