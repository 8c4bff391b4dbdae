/*
 * Checks the deflate Huffman helpers against each other and against small worked inputs. Canonical
 * codes rebuilt from the fixed length tables must match those tables and decode back to their
 * symbols through the prebuilt trees. Length and distance lookups, run-length encoding of code
 * lengths, code-length computation (plain and length-limited) and bit-cost estimation are each
 * checked on hand-traced values. Decode and Lengths are the two helpers the checks share.
 */
using Xunit;

// The deflate tables: fixed codes, canonical codes, decode trees, symbol lookups and code-length helpers.
public class HuffmanTablesTests
{
	/// <summary>
	/// Reads the code most significant bit first, as canonical deflate codes are written, taking
	/// One on a 1 bit and Zero on a 0 bit; for code 2 of length 2 it goes One, then Zero. The walk
	/// must stop on a leaf, so a code that is too short fails here.
	/// </summary>
	static int Decode(HuffmanNode tree, int code, int length)
	{
		HuffmanNode node = tree;
		for (int bit = length - 1; bit >= 0; bit--)
		{
			node = ((code >> bit) & 1) != 0 ? node.One : node.Zero;
		}
		Assert.True(node.IsLeaf);
		return node.Symbol;
	}

	/// <summary>
	/// Code entries carry the code in X and its bit length in Y; keeping only Y lets the codes be
	/// rebuilt from lengths alone.
	/// </summary>
	static int[] Lengths(Position[] codes)
	{
		int[] lengths = new int[codes.Length];
		for (int i = 0; i < codes.Length; i++)
		{
			lengths[i] = codes[i].Y;
		}
		return lengths;
	}

	[Fact]
	public void FixedTreesDecodeWhatTheCanonicalCodesEncode()
	{
		// Rebuilding from the fixed lengths only must give back every X in LiteralCodes, so the
		// fixed table's codes are canonical.
		Position[] literals = HuffmanTables.CreateCodeEntries(Lengths(HuffmanTables.LiteralCodes));
		Position[] distances = HuffmanTables.CreateCodeEntries(Lengths(HuffmanTables.DistanceCodes));

		for (int symbol = 0; symbol < literals.Length; symbol++)
		{
			Assert.Equal(HuffmanTables.LiteralCodes[symbol].X, literals[symbol].X);
			Assert.Equal(symbol, Decode(HuffmanTables.EncodedTrees.Literals, literals[symbol].X, literals[symbol].Y));
		}
		for (int symbol = 0; symbol < distances.Length; symbol++)
		{
			Assert.Equal(symbol, Decode(HuffmanTables.EncodedTrees.Distances, distances[symbol].X, distances[symbol].Y));
		}
	}

	[Fact]
	public void UnusedSymbolsGetNoCodeAndNoLeaf()
	{
		// Canonical codes are assigned shortest first: symbol 2 (length 1) gets 0, then length-2
		// codes start at (0+1)<<1 = 2, so symbol 0 gets 2 and symbol 3 gets 3. Symbol 1 has length
		// 0, keeps X 0 and gets no leaf.
		Position[] codes = HuffmanTables.CreateCodeEntries(new int[] { 2, 0, 1, 2 });
		Assert.Equal(new int[] { 2, 0, 0, 3 }, new int[] { codes[0].X, codes[1].X, codes[2].X, codes[3].X });

		HuffmanNode tree = HuffmanTables.BuildTree(codes);
		Assert.Equal(2, Decode(tree, 0, 1));
		Assert.Equal(0, Decode(tree, 2, 2));
		Assert.Equal(3, Decode(tree, 3, 2));
	}

	[Theory]
	[InlineData(3, 257, 0, 0)]
	[InlineData(10, 264, 0, 0)]
	[InlineData(12, 265, 1, 1)]
	[InlineData(100, 279, 1, 4)]
	[InlineData(258, 285, 0, 0)]
	public void LengthsMapToSymbolAndExtraBits(int length, int symbol, int extraValue, int extraBits)
	{
		int foundSymbol, foundValue, foundBits, baseLength, baseBits;
		HuffmanTables.LookupLengthSymbol(length, out foundSymbol, out foundValue, out foundBits);
		HuffmanTables.GetLengthSymbol(foundSymbol, out baseLength, out baseBits);

		Assert.Equal(new int[] { symbol, extraValue, extraBits }, new int[] { foundSymbol, foundValue, foundBits });
		// The base length of the found symbol plus the extra value must give the length back; for
		// example, 100 is base 99 (symbol 279) plus extra value 1, sent in 4 bits.
		Assert.Equal(length, baseLength + foundValue);
		Assert.Equal(foundBits, baseBits);
	}

	[Theory]
	[InlineData(1, 0, 0, 0)]
	[InlineData(6, 4, 1, 1)]
	[InlineData(24577, 29, 0, 13)]
	[InlineData(32768, 29, 8191, 13)]
	public void DistancesMapToSymbolAndExtraBits(int distance, int symbol, int extraValue, int extraBits)
	{
		int foundSymbol, foundValue, foundBits;
		// Distance 6 falls in symbol 4's range 5..6, which has 1 extra bit holding 1; symbol 29
		// starts at 24577, so 32768 needs extra value 8191 in 13 bits.
		HuffmanTables.LookupDistanceSymbol(distance, out foundSymbol, out foundValue, out foundBits);
		Assert.Equal(new int[] { symbol, extraValue, extraBits }, new int[] { foundSymbol, foundValue, foundBits });
	}

	[Fact]
	public void RunLengthEncodingUsesRepeatAndZeroRunCodes()
	{
		int[] lengths = { 9, 8, 8, 8, 8, 8, 0, 0, 0, 0, 7, 0, 0, 5 };
		// Each repeat symbol is followed by its extra value inline. The run of four more 8s after
		// the first becomes 16 with 1 (4 repeats, 3+1); four zeros become 17 with 1. The two zeros
		// before the 5 stay literal, being fewer than the minimum run of 3.
		Assert.Equal(new int[] { 9, 8, 16, 1, 17, 1, 7, 0, 0, 5 }, HuffmanTables.RunLengthEncode(lengths, 0, lengths.Length));

		int[] zeros = new int[150];
		// Code 18 covers 11..138 zeros: 138 is sent as extra value 127, and the remaining 12 zeros
		// as 18 with value 1.
		Assert.Equal(new int[] { 18, 127, 18, 1 }, HuffmanTables.RunLengthEncode(zeros, 0, zeros.Length));
		Assert.Equal(new int[] { 7, 3, 2, 0 }, new int[] { HuffmanTables.RepeatCodeExtraBits(18), HuffmanTables.RepeatCodeExtraBits(17), HuffmanTables.RepeatCodeExtraBits(16), HuffmanTables.RepeatCodeExtraBits(4) });
	}

	[Fact]
	public void CodeLengthsFollowFrequenciesWithinTheLimit()
	{
		int[] frequencies = { 8, 0, 1, 4, 1, 2 };
		// Merging 1+1, then 2+2, then 4+4, then 8+8 puts symbol 0 at depth 1, symbol 3 at 2,
		// symbol 5 at 3, and symbols 2 and 4 at 4. Capped at 3 bits, the lengths 1 and four times
		// 3 still fill the code space exactly (1/2 + 4/8).
		Assert.Equal(new int[] { 1, 0, 4, 2, 4, 3 }, HuffmanTables.ComputeCodeLengths(frequencies));
		Assert.Equal(new int[] { 1, 0, 3, 3, 3, 3 }, HuffmanTables.ComputeLimitedCodeLengths(frequencies, 3));
		// A lone used symbol still gets a 1-bit code; zero frequencies get no code.
		Assert.Equal(new int[] { 0, 1, 0 }, HuffmanTables.ComputeCodeLengths(new int[] { 0, 5, 0 }));
	}

	[Fact]
	public void BitCostSumsCountsTimesFixedLengths()
	{
		int[] literals = new int[288];
		int[] distances = new int[32];
		literals[65] = 3;
		literals[200] = 2;
		literals[256] = 1;
		distances[4] = 2;
		// Uses the fixed code lengths: literal 65 costs 8 bits, 200 costs 9, the end symbol 256
		// costs 7, and each distance costs 5, giving 59 bits in all.
		Assert.Equal(3 * 8 + 2 * 9 + 7 + 2 * 5, HuffmanTables.EstimateBitCost(literals, distances));
		Assert.Equal(32, HuffmanTables.DotProduct(new int[] { 1, 2, 3 }, new int[] { 4, 5, 6 }));
	}
}
