// Stands in for the Photon client library (ExitGames.Client.Photon): custom type registration,
// the stream buffer the custom serializers write to, and big-endian int packing.
using System;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
	public delegate short SerializeStreamMethod(StreamBuffer outStream, object customObject);
	public delegate object DeserializeStreamMethod(StreamBuffer inStream, short length);

	public class StreamBuffer
	{
		readonly MemoryStream stream = new MemoryStream();

		public void Write(byte[] buffer, int offset, int count) { stream.Write(buffer, offset, count); }

		public int Read(byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }

		internal void Rewind() { stream.Position = 0; }
	}

	public class PhotonPeer
	{
		class CustomType
		{
			public SerializeStreamMethod Serialize;
			public DeserializeStreamMethod Deserialize;
		}

		static readonly Dictionary<Type, CustomType> customTypes = new Dictionary<Type, CustomType>();
		static readonly HashSet<byte> customCodes = new HashSet<byte>();

		public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
		{
			lock (customTypes)
			{
				if (customTypes.ContainsKey(customType) || customCodes.Contains(code))
				{
					return false;
				}
				customTypes.Add(customType, new CustomType { Serialize = serializeMethod, Deserialize = constructor });
				customCodes.Add(code);
				return true;
			}
		}

		// Sends a registered value through its serializer pair, as the wire would.
		internal static bool TryTransfer(object value, out object result)
		{
			CustomType type;
			lock (customTypes)
			{
				customTypes.TryGetValue(value.GetType(), out type);
			}
			if (type == null)
			{
				result = value;
				return false;
			}
			var buffer = new StreamBuffer();
			short length = type.Serialize(buffer, value);
			buffer.Rewind();
			result = type.Deserialize(buffer, length);
			return true;
		}
	}

	public class Protocol
	{
		public static void Serialize(int value, byte[] target, ref int targetOffset)
		{
			target[targetOffset++] = (byte)(value >> 24);
			target[targetOffset++] = (byte)(value >> 16);
			target[targetOffset++] = (byte)(value >> 8);
			target[targetOffset++] = (byte)value;
		}

		public static void Serialize(short value, byte[] target, ref int targetOffset)
		{
			target[targetOffset++] = (byte)(value >> 8);
			target[targetOffset++] = (byte)value;
		}

		public static void Deserialize(out int value, byte[] source, ref int offset)
		{
			value = (source[offset] << 24) | (source[offset + 1] << 16) | (source[offset + 2] << 8) | source[offset + 3];
			offset += 4;
		}

		public static void Deserialize(out short value, byte[] source, ref int offset)
		{
			value = (short)((source[offset] << 8) | source[offset + 1]);
			offset += 2;
		}
	}
}
