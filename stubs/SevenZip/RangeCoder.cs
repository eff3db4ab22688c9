// Stand-in for the LZMA SDK's range decoder (SevenZip.Compression.RangeCoder.Decoder and BitDecoder),
// written from the LZMA algorithm: 32-bit range and code, refilled a byte at a time whenever the
// range drops below 2^24; each adaptive bit holds an 11-bit probability of a 0 that moves by 1/32
// of the distance toward the decoded value.
using System.IO;

namespace SevenZip.Compression.RangeCoder
{
	public class Decoder
	{
		public const uint kTopValue = 1u << 24;

		public uint Range;
		public uint Code;
		public Stream Stream;

		public void Init(Stream stream)
		{
			Stream = stream;
			Code = 0;
			Range = uint.MaxValue;
			// The first of the five bytes is always 0 in an LZMA stream; shifting it out is harmless.
			for (int i = 0; i < 5; i++)
				Code = (Code << 8) | (byte)Stream.ReadByte();
		}

		public void Normalize()
		{
			while (Range < kTopValue)
			{
				Code = (Code << 8) | (byte)Stream.ReadByte();
				Range <<= 8;
			}
		}
	}

	public struct BitDecoder
	{
		public const int kNumBitModelTotalBits = 11;
		public const uint kBitModelTotal = 1u << kNumBitModelTotalBits;
		const int kNumMoveBits = 5;

		uint Prob;

		public void Init()
		{
			Prob = kBitModelTotal / 2;
		}

		public uint Decode(Decoder rangeDecoder)
		{
			// The range splits at Prob/2048 of its width: below the split is a 0, above it a 1.
			uint bound = (rangeDecoder.Range >> kNumBitModelTotalBits) * Prob;
			uint bit;
			if (rangeDecoder.Code < bound)
			{
				rangeDecoder.Range = bound;
				Prob += (kBitModelTotal - Prob) >> kNumMoveBits;
				bit = 0;
			}
			else
			{
				rangeDecoder.Range -= bound;
				rangeDecoder.Code -= bound;
				Prob -= Prob >> kNumMoveBits;
				bit = 1;
			}
			rangeDecoder.Normalize();
			return bit;
		}
	}
}
