/*
 * Decodes fixed-width symbols from a range decoder one bit at a time, walking a binary tree of
 * adaptive bit models indexed from 1 (slot 0 unused). Decode reads the highest bit first;
 * ReverseDecode reads the lowest bit first; the static ReverseDecode does the same over a shared
 * model array starting at an offset.
 */
namespace SevenZip.Compression.RangeCoder
{
	struct BitTreeDecoder
	{
		BitDecoder[] Models;

		int NumBitLevels;

		public BitTreeDecoder(int numBitLevels)
		{
			NumBitLevels = numBitLevels;
			// One model per tree node: 2^n slots hold the 2^n - 1 nodes at indices 1..2^n - 1.
			Models = new BitDecoder[1 << numBitLevels];
		}

		public void Init()
		{
			for (uint i = 1; i < (1 << NumBitLevels); i++)
				Models[i].Init();
		}

		public uint Decode(Decoder rangeDecoder)
		{
			uint m = 1;
			for (int bitIndex = NumBitLevels; bitIndex > 0; bitIndex--)
				m = (m << 1) + Models[m].Decode(rangeDecoder);
			// After n steps m lies in [2^n, 2^(n+1)), so removing the leading 1 leaves the symbol:
			// n=3 with bits 1,0,1 gives m = 3, 6, 13, and 13 - 8 = 5.
			return m - ((uint)1 << NumBitLevels);
		}

		public uint ReverseDecode(Decoder rangeDecoder)
		{
			uint m = 1;
			uint symbol = 0;
			for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
			{
				uint bit = Models[m].Decode(rangeDecoder);
				m <<= 1;
				m += bit;
				// The bit decoded at step k lands at position k, so bits 1,0,1 give symbol 5 here
				// too, while the tree path still uses m.
				symbol |= (bit << bitIndex);
			}
			return symbol;
		}

		public static uint ReverseDecode(BitDecoder[] Models, uint startIndex,
			Decoder rangeDecoder, int NumBitLevels)
		{
			uint m = 1;
			uint symbol = 0;
			for (int bitIndex = 0; bitIndex < NumBitLevels; bitIndex++)
			{
				uint bit = Models[startIndex + m].Decode(rangeDecoder);
				m <<= 1;
				m += bit;
				symbol |= (bit << bitIndex);
			}
			return symbol;
		}
	}

}
