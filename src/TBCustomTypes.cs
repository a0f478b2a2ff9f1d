/*
 * Registers Photon serializers for three fixed-point types and for uint. Each fixed-point
 * component travels as its raw 64-bit value, split into a high and a low 32-bit int with the high
 * part first. A uint travels as two 16-bit halves, also high first. Each type has one static
 * scratch buffer shared by its serializer and deserializer, and every use locks it so concurrent
 * calls can't mix their bytes. Register must have run before Photon can send or receive these
 * types.
 */
using ExitGames.Client.Photon;

using brivovio;

internal static class TBCustomTypes {
    
    /// <summary>
    /// Sizes match the wire format: 3×8, 2×8, 8 and 4 bytes.
    /// </summary>
    public static readonly byte[] memVector3 = new byte[24];
    public static readonly byte[] memVector2 = new byte[16];
    public static readonly byte[] memDecimal = new byte[8];
    public static readonly byte[] memUint = new byte[4];

    internal static void Register() {
		// Each byte code identifies the type on the wire, so every peer must register the same
		// code for the same type.
		PhotonPeer.RegisterType( typeof( TBFixedDecimal ), (byte)'D', SerializeTBFixedDecimal, DeserializeTBFixedDecimal );
		PhotonPeer.RegisterType( typeof( TBFixedVector2 ), (byte)'Y', SerializeTBFixedVector2, DeserializeTBFixedVector2 );
		PhotonPeer.RegisterType( typeof( TBFixedVector3 ), (byte)'Z', SerializeTBFixedVector3, DeserializeTBFixedVector3 );
		PhotonPeer.RegisterType( typeof( uint ), (byte)'U', SerializeUint32, DeserializeUint32 );
	}

	private static short SerializeTBFixedVector3( StreamBuffer outStream, object customobject ) {
		TBFixedVector3 vo = (TBFixedVector3)customobject;

		int index = 0;

		lock( memVector3 ) {
			byte[] bytes = memVector3;

			// Splits the raw value. For 0x0000000180000000, hip is 1, and lop carries the bits
			// 0x80000000, which read as an int are -2147483648.
			long lon = vo.x.Get();
			int hip = (int)((lon >> 32) & 0xFFFFFFFF);
			int lop = (int)(lon & 0xFFFFFFFF);

			Protocol.Serialize( hip, bytes, ref index );
			Protocol.Serialize( lop, bytes, ref index );
			
			lon = vo.y.Get();
			hip = (int)((lon >> 32) & 0xFFFFFFFF);
			lop = (int)(lon & 0xFFFFFFFF);
			
			Protocol.Serialize( hip, bytes, ref index );
			Protocol.Serialize( lop, bytes, ref index );

			lon = vo.z.Get();
			hip = (int)((lon >> 32) & 0xFFFFFFFF);
			lop = (int)(lon & 0xFFFFFFFF);
			
			Protocol.Serialize( hip, bytes, ref index );
			Protocol.Serialize( lop, bytes, ref index );

			// The returned count tells Photon how many bytes were written and must equal the count
			// passed to Write.
			outStream.Write( bytes, 0, 24 );
		}
		return 24;
	}

	private static object DeserializeTBFixedVector3( StreamBuffer inStream, short length ) {
		TBFixedVector3 value = new TBFixedVector3();

		lock( memVector3 ) {
			// Reads the full 24-byte payload into the locked buffer before any decoding.
			inStream.Read( memVector3, 0, 24 );
			int index = 0;

			long lon = 0;
			int hip = 0;
			int lop = 0;
			
			Protocol.Deserialize( out hip, memVector3, ref index );
			// Sign extension of hip is shifted out, so the top 32 bits are exactly hip and the low
			// 32 are zero.
			lon = (((long)hip) << 32);
			Protocol.Deserialize( out lop, memVector3, ref index );
			// The uint cast keeps lop's bits as an unsigned low word. With hip 1 and lop
			// -2147483648, this adds 2147483648 to 4294967296 and restores 0x0000000180000000,
			// where adding the signed int would subtract.
			lon += (uint)lop;
			value.x = new TBFixedDecimal(lon,true);
			
			lon = 0;
			hip = 0;
			lop = 0;
			Protocol.Deserialize( out hip, memVector3, ref index );
			lon = (((long)hip) << 32);
			Protocol.Deserialize( out lop, memVector3, ref index );
			lon += (uint)lop;
			value.y = new TBFixedDecimal(lon,true);
			
			lon = 0;
			hip = 0;
			lop = 0;
			Protocol.Deserialize( out hip, memVector3, ref index );
			lon = (((long)hip) << 32);
			Protocol.Deserialize( out lop, memVector3, ref index );
			lon += (uint)lop;
			value.z = new TBFixedDecimal(lon,true);
		}
		return value;
	}

	/// <summary>
	/// Same layout as the 3D case with only x and y, 16 bytes in all.
	/// </summary>
	private static short SerializeTBFixedVector2( StreamBuffer outStream, object customobject ) {
		TBFixedVector2 vo = (TBFixedVector2)customobject;

		lock( memVector2 ) {
			byte[] bytes = memVector2;
			int index = 0;
			
			long lon = vo.x.Get();
			int hip = (int)((lon >> 32) & 0xFFFFFFFF);
			int lop = (int)(lon & 0xFFFFFFFF);
			
			Protocol.Serialize( hip, bytes, ref index );
			Protocol.Serialize( lop, bytes, ref index );
			
			lon = vo.y.Get();
			hip = (int)((lon >> 32) & 0xFFFFFFFF);
			lop = (int)(lon & 0xFFFFFFFF);
			
			Protocol.Serialize( hip, bytes, ref index );
			Protocol.Serialize( lop, bytes, ref index );

			outStream.Write( bytes, 0, 16 );
		}
		return 16;
	}

	private static object DeserializeTBFixedVector2( StreamBuffer inStream, short length ) {
		TBFixedVector2 value = new TBFixedVector2();

		lock( memVector2 ) {
			inStream.Read( memVector2, 0, 16 );
			int index = 0;
			
			long lon = 0;
			int hip = 0;
			int lop = 0;
			
			Protocol.Deserialize( out hip, memVector2, ref index );
			lon = (((long)hip) << 32);
			Protocol.Deserialize( out lop, memVector2, ref index );
			lon += (uint)lop;
			value.x = new TBFixedDecimal(lon,true);
			
			lon = 0;
			hip = 0;
			lop = 0;
			Protocol.Deserialize( out hip, memVector2, ref index );
			lon = (((long)hip) << 32);
			Protocol.Deserialize( out lop, memVector2, ref index );
			lon += (uint)lop;
			value.y = new TBFixedDecimal(lon,true);
		}
		return value;
	}

	/// <summary>
	/// A single value uses the same high-then-low 8-byte layout as each vector component.
	/// </summary>
	private static short SerializeTBFixedDecimal( StreamBuffer outStream, object customobject ) {
		TBFixedDecimal vo = (TBFixedDecimal)customobject;
		
		lock( memDecimal ) {
			byte[] bytes = memDecimal;
			int index = 0;
			
			long lon = vo.Get();
			int hip = (int)((lon >> 32) & 0xFFFFFFFF);
			int lop = (int)(lon & 0xFFFFFFFF);
			
			Protocol.Serialize( hip, bytes, ref index );
			Protocol.Serialize( lop, bytes, ref index );

			outStream.Write( bytes, 0, 8 );
		}
		return 8;
	}
	
	private static object DeserializeTBFixedDecimal( StreamBuffer inStream, short length ) {
		TBFixedDecimal value = new TBFixedDecimal();

		lock( memDecimal ) {
			inStream.Read( memDecimal, 0, 8 );
			int index = 0;
			
			long lon = 0;
			int hip = 0;
			int lop = 0;
			
			Protocol.Deserialize( out hip, memDecimal, ref index );
			lon = (((long)hip) << 32);
			Protocol.Deserialize( out lop, memDecimal, ref index );
			lon += (uint)lop;
			value = new TBFixedDecimal(lon,true);
		}
		return value;
	}

	private static short SerializeUint32( StreamBuffer outStream, object customobject ) {
		uint vo = (uint)customobject;
		
		lock( memUint ) {
			byte[] bytes = memUint;
			int index = 0;
			
			// 0x12345678 gives hip 0x1234 and lop 0x5678. A half above 0x7FFF becomes a negative
			// short but keeps its bits.
			short hip = (short)((vo >> 16) & 0xFFFF);
			short lop = (short)(vo & 0xFFFF);
			
			Protocol.Serialize( hip, bytes, ref index );
			Protocol.Serialize( lop, bytes, ref index );

			outStream.Write( bytes, 0, 4 );
		}
		return 4;
	}
	
	private static object DeserializeUint32( StreamBuffer inStream, short length ) {
		uint value = 0;

		lock( memUint ) {
			inStream.Read( memUint, 0, 4 );
			int index = 0;
			
			int hip = 0;
			short lop = 0;
			
			Protocol.Deserialize( out lop, memUint, ref index );
			// The first short read is the high half, moved into the top 16 bits with its
			// sign-extended bits masked away.
			hip = (int)(((((int)lop)) << 16) & 0xFFFF0000);
			Protocol.Deserialize( out lop, memUint, ref index );
			// The mask undoes sign extension of the low short. Bits 0xABCD read as a negative
			// short become 43981 again before being added, and the final uint cast turns an int of
			// -1 into 4294967295.
			hip += lop & 0xFFFF;
			value = (uint)hip;
		}
		return value;
	}
}
