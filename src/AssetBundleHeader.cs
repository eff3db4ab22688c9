/*
 * Parses and rewrites the header at the start of a Unity asset bundle, whose integers are
 * big-endian and whose strings are null-terminated. Read fills the public fields in stream order,
 * and Write emits them in that same order. GetSize sums the bytes Write produces and rounds the
 * total up to a multiple of four. The two helper classes do the byte-level work in each direction.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal class AssetBundleHeader {
	public const string SignatureWeb = "UnityWeb";
	public const string SignatureRaw = "UnityRaw";

	public string signature;
	public uint format;
	public string player_version;
	public string engine_version;
	public uint file_size;
	public uint data_offset;
	public uint unknown_1;
	public uint unknown_2;
	public uint file_size2;
	public uint unknown_3;
	public List<BundleSize> bundles = new List<BundleSize>();

	public bool IsCompressed() {
		return signature == SignatureWeb;
	}

	public void Read(BinaryReader reader) {
		// Passing 8 lets the helper consume up to 9 bytes, so "UnityWeb" and its terminator fit
		// one call; any other signature returns early with the other fields left at defaults.
		signature = BinaryReaderExtensions.ReadNullTerminatedString(reader, SignatureWeb.Length);
		if (signature != SignatureRaw && signature != SignatureWeb) {
			return;
		}
		format = BinaryReaderExtensions.ReadUInt32BE(reader);
		player_version = BinaryReaderExtensions.ReadNullTerminatedString(reader, 10);
		engine_version = BinaryReaderExtensions.ReadNullTerminatedString(reader, 10);
		file_size = BinaryReaderExtensions.ReadUInt32BE(reader);
		data_offset = BinaryReaderExtensions.ReadUInt32BE(reader);
		unknown_1 = BinaryReaderExtensions.ReadUInt32BE(reader);
		unknown_2 = BinaryReaderExtensions.ReadUInt32BE(reader);

		// Only headers whose two counts both equal 1 are accepted, so the loop reads exactly one
		// compressed/uncompressed size pair.
		if (unknown_1 != unknown_2 || unknown_1 != 1) {
			throw new NotSupportedException();
		}

		for (int i = 0; i < unknown_2; i++) {
			BundleSize bundleSize = new BundleSize();
			bundleSize.compressed_size = BinaryReaderExtensions.ReadUInt32BE(reader);
			bundleSize.size = BinaryReaderExtensions.ReadUInt32BE(reader);
			bundles.Add(bundleSize);
		}

		if (format >= 2) {
			file_size2 = BinaryReaderExtensions.ReadUInt32BE(reader);
			// From format 2 on, a second size follows and must not be smaller than file_size.
			if (file_size > file_size2) {
				throw new NotSupportedException();
			}
		}

		if (format >= 3) {
			unknown_3 = BinaryReaderExtensions.ReadUInt32BE(reader);
		}
	}

	public void Write(BinaryWriter writer) {
		BinaryWriterExtensions.WriteNullTerminatedString(writer, signature);
		BinaryWriterExtensions.WriteBE(writer, format);
		BinaryWriterExtensions.WriteNullTerminatedString(writer, player_version);
		BinaryWriterExtensions.WriteNullTerminatedString(writer, engine_version);
		BinaryWriterExtensions.WriteBE(writer, file_size);
		BinaryWriterExtensions.WriteBE(writer, data_offset);
		BinaryWriterExtensions.WriteBE(writer, unknown_1);
		// unknown_1 is written twice; Read has already required both counts to be equal.
		BinaryWriterExtensions.WriteBE(writer, unknown_1);

		foreach (BundleSize bundleSize in bundles) {
			BinaryWriterExtensions.WriteBE(writer, bundleSize.compressed_size);
			BinaryWriterExtensions.WriteBE(writer, bundleSize.size);
		}

		if (format >= 2) {
			BinaryWriterExtensions.WriteBE(writer, file_size2);
		}

		if (format >= 3) {
			BinaryWriterExtensions.WriteBE(writer, unknown_3);
		}
	}

	/// <summary>
	/// Example: an 8-character signature (9), format (4), versions of 3 and 5 characters (4 and 6),
	/// the fixed 16, one bundle (8) and format 3 (4 + 4) give 55; 55 &amp; 3 is 3, so (55 | 3) + 1
	/// is 56.
	/// </summary>
	public uint GetSize() {
		uint size = 0;
		size += (uint)(signature.Length + 1);
		size += 4;
		size += (uint)(player_version.Length + 1);
		size += (uint)(engine_version.Length + 1);
		// Covers file_size, data_offset and the two counts, four bytes each.
		size += 16;
		size += (uint)(bundles.Count * 8);

		if (format >= 2) {
			size += 4;
		}

		if (format >= 3) {
			size += 4;
		}

		// Align to 4 bytes
		return (size & 3) != 0 ? (size | 3) + 1 : size;
	}

	public struct BundleSize {
		public uint compressed_size;
		public uint size;
	}
}

/// <summary>
/// Big-endian and null-terminated reads for the bundle header.
/// </summary>
internal static class BinaryReaderExtensions {
	/// <summary>
	/// Reads up to maxLength characters, stopping at the null terminator, which is consumed.
	/// </summary>
	public static string ReadNullTerminatedString(BinaryReader reader, int maxLength) {
		var text = new System.Text.StringBuilder();
		// The inclusive bound allows maxLength + 1 bytes, the extra one holding the terminator of
		// a full-length string.
		for (int i = 0; i <= maxLength; i++) {
			byte b = reader.ReadByte();
			if (b == 0) {
				break;
			}
			text.Append((char)b);
		}
		return text.ToString();
	}

	public static uint ReadUInt32BE(BinaryReader reader) {
		byte[] bytes = reader.ReadBytes(4);
		// Example: bytes 00 00 01 02 give 258, the first byte being most significant.
		return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
	}
}

/// <summary>
/// Big-endian and null-terminated writes for the bundle header.
/// </summary>
internal static class BinaryWriterExtensions {
	public static void WriteNullTerminatedString(BinaryWriter writer, string value) {
		foreach (char c in value) {
			// Each char is narrowed to its low byte, mirroring the reader's byte-to-char mapping.
			writer.Write((byte)c);
		}
		writer.Write((byte)0);
	}

	public static void WriteBE(BinaryWriter writer, uint value) {
		writer.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
	}
}
