using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Globalization;
using brivovio;

namespace GameServer
{
	// Writes master tables, message groups, bundles and the master-data archive in the game's layouts.
	public static class Tables
	{
		// One record of a table: its fields in AttachData order; Str puts a string in the text area.
		public class Row
		{
			internal readonly BinaryWriter W = new BinaryWriter(new MemoryStream());
			internal Func<string, int> AddText;

			public Row U8(byte v) { W.Write(v); return this; }
			public Row I32(int v) { W.Write(v); return this; }
			public Row U32(uint v) { W.Write(v); return this; }
			public Row Str(string s) { W.Write(s == null ? 0 : AddText(s)); return this; }
		}

		// Header (48 bytes), N records of recordSize bytes, then "name\0group\0" and the strings.
		public static byte[] Table(string name, int recordSize, params Action<Row>[] rows)
		{
			int textStart = 48 + rows.Length * recordSize;
			var text = new MemoryStream();
			Func<string, int> addText = s =>
			{
				int at = textStart + (int)text.Length;
				byte[] b = Encoding.UTF8.GetBytes(s + "\0");
				text.Write(b, 0, b.Length);
				return at;
			};
			addText(name);
			addText("master");
			var records = new MemoryStream();
			foreach (var fill in rows)
			{
				var row = new Row { AddText = addText };
				fill(row);
				byte[] b = ((MemoryStream)row.W.BaseStream).ToArray();
				if (b.Length > recordSize) throw new ArgumentException("record longer than " + recordSize);
				records.Write(b, 0, b.Length);
				records.Write(new byte[recordSize - b.Length], 0, recordSize - b.Length);
			}
			var file = new BinaryWriter(new MemoryStream());
			foreach (uint v in new uint[] { (uint)rows.Length, (uint)recordSize, (uint)textStart, (uint)text.Length, 48, (uint)records.Length, 0, 0, 0, 0, (uint)name.Length + 1 })
				file.Write(v);
			file.Write((ushort)0);
			file.Write((ushort)0);
			file.Write(records.ToArray());
			file.Write(text.ToArray());
			return ((MemoryStream)file.BaseStream).ToArray();
		}

		// MessageGroup table: uid = group id, res_id[0] = the resource holding the group's file.
		public static byte[] MessageGroupTable(params (uint group, uint resId)[] rows)
		{
			return Table("MessageGroup", 8, rows.Select(r => (Action<Row>)(w => w.U32(r.group).U32(r.resId))).ToArray());
		}

		public static byte[] ResourceFilesTable(params (uint resId, string bundle, string file)[] rows)
		{
			return Table("ResourceFiles", 12, rows.Select(r => (Action<Row>)(w => w.U32(r.resId).Str(r.bundle).Str(r.file))).ToArray());
		}

		// Message text parts: a string is UTF-8, a byte[] is put as it is (tags).
		public static byte[] Text(params object[] parts)
		{
			var b = new List<byte>();
			foreach (var p in parts) b.AddRange(p as byte[] ?? Encoding.UTF8.GetBytes((string)p));
			return b.ToArray();
		}

		// 0xFF, the tag code, then its payload.
		public static byte[] Tag(byte code, params byte[] payload) { return new byte[] { 0xFF, code }.Concat(payload).ToArray(); }
		public static byte[] Tag(byte code, ushort v) { return Tag(code, BitConverter.GetBytes(v)); }
		public static byte[] Tag(byte code, uint v) { return Tag(code, BitConverter.GetBytes(v)); }

		// Group file: 16-byte header, 24-byte info, N × {id, absolute offset}, NUL-ended texts.
		public static byte[] MessageFile(ushort groupId, params (uint id, byte[] text)[] messages)
		{
			var w = new BinaryWriter(new MemoryStream());
			w.Write(Encoding.ASCII.GetBytes("MSG "));
			w.Write(0u); w.Write(0u); w.Write(0u);
			w.Write((ushort)24); w.Write(groupId); w.Write((uint)messages.Length);
			w.Write((byte)0); w.Write((byte)1); w.Write((byte)0); w.Write((byte)0);
			w.Write(0u); w.Write(0u); w.Write(0u);
			int offset = 40 + 8 * messages.Length;
			foreach (var m in messages)
			{
				w.Write(m.id);
				w.Write((uint)offset);
				offset += m.text.Length + 1;
			}
			foreach (var m in messages)
			{
				w.Write(m.text);
				w.Write((byte)0);
			}
			return ((MemoryStream)w.BaseStream).ToArray();
		}

		// A bundle here: a zip of files named by asset.
		public static byte[] Bundle(params (string asset, byte[] bytes)[] assets)
		{
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				foreach (var a in assets)
				{
					using var s = zip.CreateEntry(a.asset).Open();
					s.Write(a.bytes, 0, a.bytes.Length);
				}
			}
			return ms.ToArray();
		}

		// Raw deflate, then AES: how downloaded tables and .enc assets are stored.
		public static byte[] Seal(byte[] plain, TBCryptoAES aes)
		{
			var ms = new MemoryStream();
			using (var d = new DeflateStream(ms, CompressionLevel.Optimal, true)) d.Write(plain, 0, plain.Length);
			return aes.Transform(ms.ToArray(), TBCryptoAES.Mode.Encrypt);
		}

		// The master-data archive: N, N sizes, N payloads, N name lengths, N names; each table sealed
		// under its encrypted name.
		public static byte[] Archive(TBCryptoAES aes, params (string table, byte[] bytes)[] tables)
		{
			var names = tables.Select(t => Encoding.UTF8.GetBytes(aes.Transform(t.table, TBCryptoAES.Mode.Encrypt))).ToArray();
			var payloads = tables.Select(t => Seal(t.bytes, aes)).ToArray();
			var w = new BinaryWriter(new MemoryStream());
			w.Write(tables.Length);
			foreach (var p in payloads) w.Write(p.Length);
			foreach (var p in payloads) w.Write(p);
			foreach (var n in names) w.Write(n.Length);
			foreach (var n in names) w.Write(n);
			return ((MemoryStream)w.BaseStream).ToArray();
		}

		// A table written in plain text: '#' lines are comments; "@size N" sets the record size (else the
		// columns' sum); the first other line names the columns as name:type, tab-separated, with type
		// u8 i8 u16 i16 u32 i32 u64 i64 f32 or str, an array as type[N] (values comma-separated); each
		// further line is a record, its cells tab-separated. A missing cell or array value is zero.
		public static byte[] FromText(string name, string text)
		{
			string[][] columns = null;
			int size = 0;
			var rows = new List<Action<Row>>();
			foreach (string raw in text.Replace("\r", "").Split('\n'))
			{
				if (raw.Trim().Length == 0 || raw.StartsWith("#")) continue;
				if (raw.StartsWith("@size ")) { size = int.Parse(raw.Substring(6).Trim()); continue; }
				string[] cells = raw.Split('\t');
				if (columns == null)
				{
					columns = cells.Select(c => c.Split(':')).ToArray();
					continue;
				}
				var cols = columns;
				rows.Add(row =>
				{
					for (int i = 0; i < cols.Length; i++) Cell(row, cols[i][1], i < cells.Length ? cells[i] : "");
				});
			}
			if (columns == null) throw new FormatException(name + ": no column line");
			if (size == 0) size = columns.Sum(c => CellSize(c[1]));
			return Table(name, size, rows.ToArray());
		}

		static int CellSize(string type)
		{
			int n = 1;
			int at = type.IndexOf('[');
			if (at >= 0)
			{
				n = int.Parse(type.Substring(at + 1).TrimEnd(']'));
				type = type.Substring(0, at);
			}
			int one = type == "str" || type == "f32" ? 4 : int.Parse(type.Substring(1)) / 8;
			return n * one;
		}

		static void Cell(Row row, string type, string cell)
		{
			int n = 1;
			int at = type.IndexOf('[');
			if (at >= 0)
			{
				n = int.Parse(type.Substring(at + 1).TrimEnd(']'));
				type = type.Substring(0, at);
			}
			string[] values = n == 1 ? new[] { cell } : cell.Split(',');
			for (int i = 0; i < n; i++)
			{
				string v = i < values.Length ? values[i].Trim() : "";
				bool zero = v.Length == 0;
				var c = CultureInfo.InvariantCulture;
				switch (type)
				{
					case "u8": row.W.Write(zero ? (byte)0 : byte.Parse(v, c)); break;
					case "i8": row.W.Write(zero ? (sbyte)0 : sbyte.Parse(v, c)); break;
					case "u16": row.W.Write(zero ? (ushort)0 : ushort.Parse(v, c)); break;
					case "i16": row.W.Write(zero ? (short)0 : short.Parse(v, c)); break;
					case "u32": row.W.Write(zero ? 0u : uint.Parse(v, c)); break;
					case "i32": row.W.Write(zero ? 0 : int.Parse(v, c)); break;
					case "u64": row.W.Write(zero ? 0ul : ulong.Parse(v, c)); break;
					case "i64": row.W.Write(zero ? 0L : long.Parse(v, c)); break;
					case "f32": row.W.Write(zero ? 0f : float.Parse(v, c)); break;
					case "str": row.Str(zero ? null : v); break;
					default: throw new FormatException("unknown column type " + type);
				}
			}
		}
	}
}
