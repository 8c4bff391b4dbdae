/*
 * Provides the fixed Huffman tables used by DEFLATE-style compression, along with helpers that
 * build and use dynamic tables. The static constructor fills the fixed code table, where X is the
 * code and Y its bit length, and the length and distance base and extra-bit tables, then builds a
 * bit tree from the fixed codes. For dynamic tables, TreeBuilder turns frequencies into
 * length-limited code lengths. CreateCodeEntries turns those lengths into canonical codes, and
 * BuildTree turns the codes into a decoding tree. RunLengthEncode compresses a list of code
 * lengths using repeat symbols 16–18, and the lookup methods map match lengths and distances to a
 * symbol plus extra bits.
 */
using System;

internal sealed class HuffmanTables
{
	/// <summary>
	/// Fixed literal/length codes indexed by symbol; EstimateBitCost and the fixed tree both read
	/// this shared static table.
	/// </summary>
	internal static Position[] LiteralCodes;
	internal static Position[] DistanceCodes;
	internal static HuffmanTreePair EncodedTrees;
	/// <summary>
	/// Order in which the 19 code-length alphabet lengths are listed.
	/// </summary>
	internal static readonly int[] CodeLengthOrder;
	internal static readonly int[] LengthBases;
	internal static readonly int[] LengthExtraBits;
	internal static readonly int[] DistanceBases;
	internal static readonly int[] DistanceExtraBits;

	static HuffmanTables()
	{
		LiteralCodes = new Position[288];
		DistanceCodes = new Position[32];

		CodeLengthOrder = new int[] { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

		LengthBases = new int[]
		{
			3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
			35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
		};

		// Indices 0–7 and 28 stay 0. From index 8 the loop raises the count every fourth index, so
		// 8–11 get 1 and 24–27 get 5.
		LengthExtraBits = new int[29];
		int bits = 0;
		for (int i = 8; i < 28; i++)
		{
			if (i % 4 == 0)
			{
				bits++;
			}
			LengthExtraBits[i] = bits;
		}

		DistanceBases = new int[]
		{
			1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
			257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
		};

		// Indices 0–3 stay 0. From index 4 the count rises every second index, so 4–5 get 1 and
		// 28–29 get 13.
		DistanceExtraBits = new int[30];
		bits = 0;
		for (int i = 4; i < 30; i++)
		{
			if (i % 2 == 0)
			{
				bits++;
			}
			DistanceExtraBits[i] = bits;
		}

		// Codes are stored right-aligned: symbols 0–143 get 8-bit codes 48–191, 144–255 get 9-bit
		// codes 400–511, 256–279 get 7-bit codes 0–23, and 280–287 get 8-bit codes 192–199.
		for (int i = 0; i <= 143; i++)
		{
			LiteralCodes[i].X = 48 + i;
			LiteralCodes[i].Y = 8;
		}
		for (int i = 144; i <= 255; i++)
		{
			LiteralCodes[i].X = 400 + i - 144;
			LiteralCodes[i].Y = 9;
		}
		for (int i = 256; i <= 279; i++)
		{
			LiteralCodes[i].X = i - 256;
			LiteralCodes[i].Y = 7;
		}
		for (int i = 280; i <= 287; i++)
		{
			LiteralCodes[i].X = 192 + i - 280;
			LiteralCodes[i].Y = 8;
		}
		for (int i = 0; i <= 31; i++)
		{
			DistanceCodes[i].X = i;
			DistanceCodes[i].Y = 5;
		}

		// This must run last, after both code tables are filled, because the trees are built from
		// them.
		EncodedTrees = CreateTreePair(LiteralCodes, DistanceCodes);
	}

	/// <summary>
	/// weights must be at least as long as values; an empty values array gives 0.
	/// </summary>
	internal static int DotProduct(int[] values, int[] weights)
	{
		int sum = 0;
		for (int i = 0; i < values.Length; i++)
		{
			sum += values[i] * weights[i];
		}
		return sum;
	}

	/// <summary>
	/// Counts the bits needed under the fixed codes as each count times its symbol's fixed length;
	/// the count arrays may not be longer than 288 and 32.
	/// </summary>
	internal static int EstimateBitCost(int[] literalCounts, int[] distanceCounts)
	{
		int cost = 0;
		for (int i = 0; i < literalCounts.Length; i++)
		{
			cost += literalCounts[i] * LiteralCodes[i].Y;
		}
		for (int i = 0; i < distanceCounts.Length; i++)
		{
			cost += distanceCounts[i] * DistanceCodes[i].Y;
		}
		return cost;
	}

	/// <summary>
	/// Copies the lengths into Y and lets AssignCanonicalCodes fill X, so equal lengths get
	/// consecutive codes in symbol order.
	/// </summary>
	internal static Position[] CreateCodeEntries(int[] lengths)
	{
		Position[] entries = new Position[lengths.Length];
		for (int i = 0; i < lengths.Length; i++)
		{
			entries[i].Y = lengths[i];
		}
		AssignCanonicalCodes(entries);
		return entries;
	}

	internal static void AssignCanonicalCodes(Position[] entries)
	{
		// Assumes at least one entry.
		int maxLength = entries[0].Y;
		for (int i = 1; i < entries.Length; i++)
		{
			if (maxLength < entries[i].Y)
			{
				maxLength = entries[i].Y;
			}
		}

		int[] lengthCounts = new int[maxLength + 1];
		for (int i = 0; i < entries.Length; i++)
		{
			lengthCounts[entries[i].Y]++;
		}

		int[] nextCode = new int[maxLength + 1];
		int code = 0;
		// Zero-length entries have no code, so their count is cleared before it feeds the first
		// shift.
		lengthCounts[0] = 0;
		for (int length = 1; length <= maxLength; length++)
		{
			// Addition binds tighter than shift, so this is (code + count of the previous length)
			// << 1. Lengths {2,1,3,3} give first codes 0, 2 and 6 for lengths 1–3, and the symbols
			// then get 2, 0, 6 and 7.
			code = code + lengthCounts[length - 1] << 1;
			nextCode[length] = code;
		}

		for (int i = 0; i < entries.Length; i++)
		{
			int length = entries[i].Y;
			if (length == 0)
			{
				continue;
			}
			entries[i].X = nextCode[length];
			nextCode[length]++;
		}
	}

	internal static HuffmanTreePair CreateTreePair(Position[] literals, Position[] distances)
	{
		HuffmanTreePair pair = new HuffmanTreePair();
		pair.Literals = BuildTree(literals);
		pair.Distances = BuildTree(distances);
		return pair;
	}

	/// <summary>
	/// Only entries with a positive length enter the tree; Offset keeps each entry's symbol index.
	/// </summary>
	internal static HuffmanNode BuildTree(Position[] codes)
	{
		NodeSlot[] slots = new NodeSlot[codes.Length];
		int count = 0;
		for (int i = 0; i < codes.Length; i++)
		{
			if (codes[i].Y <= 0)
			{
				continue;
			}
			NodeSlot slot = default(NodeSlot);
			slot.Code = codes[i];
			slot.Offset = (ushort)i;
			slots[count++] = slot;
		}
		return BuildNode(slots, count, 0, 0);
	}

	/// <summary>
	/// Splits the slots by the bit at position length-depth-1, reading codes most significant bit
	/// first; prefix holds the bits taken so far on this path.
	/// </summary>
	private static HuffmanNode BuildNode(NodeSlot[] slots, int count, int prefix, int depth)
	{
		NodeSlot[] zeros = new NodeSlot[count];
		NodeSlot[] ones = new NodeSlot[count];
		HuffmanNode node = new HuffmanNode();
		node.IsLeaf = false;
		int zeroCount = 0;
		int oneCount = 0;

		for (int i = 0; i < count; i++)
		{
			NodeSlot slot = slots[i];
			// A code whose full length is reached and that matches the path ends here. The node
			// becomes a leaf, and any other slots at this node are dropped.
			if (slot.Code.Y == depth && slot.Code.X == prefix)
			{
				node.IsLeaf = true;
				node.Symbol = slot.Offset;
			}
			else if (((slot.Code.X >> slot.Code.Y - depth - 1) & 1) != 0)
			{
				ones[oneCount++] = slot;
			}
			else
			{
				zeros[zeroCount++] = slot;
			}
		}

		if (node.IsLeaf)
		{
			return node;
		}
		// Branches that no code passes through stay unset.
		if (zeroCount > 0)
		{
			node.Zero = BuildNode(zeros, zeroCount, prefix << 1, depth + 1);
		}
		if (oneCount > 0)
		{
			node.One = BuildNode(ones, oneCount, prefix << 1 | 1, depth + 1);
		}
		return node;
	}

	/// <summary>
	/// symbol must be a length symbol from 257 to 285.
	/// </summary>
	internal static void GetLengthSymbol(int symbol, out int baseLength, out int extraBits)
	{
		baseLength = LengthBases[symbol - 257];
		extraBits = LengthExtraBits[symbol - 257];
	}

	internal static void LookupLengthSymbol(int length, out int symbol, out int extraValue, out int extraBits)
	{
		// A miss returns the complement of the insertion point, and minus one picks the largest
		// base not above length. Length 100 lies between 99 and 115, giving index 22, symbol 279
		// and extra value 1 in 4 bits. length must be at least 3.
		int index = Array.BinarySearch<int>(LengthBases, length);
		if (index < 0)
		{
			index = ~index - 1;
		}
		symbol = index + 257;
		extraValue = length - LengthBases[index];
		extraBits = LengthExtraBits[index];
	}

	internal static void LookupDistanceSymbol(int distance, out int symbol, out int extraValue, out int extraBits)
	{
		// Uses the same search as for lengths: distance 100 lands on base 97, giving symbol 13 and
		// extra value 3 in 5 bits. distance must be at least 1.
		int index = Array.BinarySearch<int>(DistanceBases, distance);
		if (index < 0)
		{
			index = ~index - 1;
		}
		symbol = index;
		extraValue = distance - DistanceBases[index];
		extraBits = DistanceExtraBits[index];
	}

	internal static int[] ComputeLimitedCodeLengths(int[] frequencies, int maxLength)
	{
		return TreeBuilder.BuildHuffmanLengths(frequencies, maxLength);
	}

	internal static int[] ComputeCodeLengths(int[] frequencies)
	{
		return TreeBuilder.BuildHuffmanLengths(frequencies, 15);
	}

	/// <summary>
	/// Gives the extra-bit widths of the repeat symbols; in RunLengthEncode, 16 repeats the
	/// previous length and 17 and 18 repeat zeros.
	/// </summary>
	internal static int RepeatCodeExtraBits(int code)
	{
		switch (code)
		{
			case 16:
				return 2;
			case 17:
				return 3;
			case 18:
				return 7;
			default:
				return 0;
		}
	}

	/// <summary>
	/// The output interleaves symbols and values: each 16, 17 or 18 is followed by one int holding
	/// its extra value, and every other entry is a literal length.
	/// </summary>
	internal static int[] RunLengthEncode(int[] lengths, int offset, int count)
	{
		IntList output = new IntList();
		int position = 0;

		while (position < count)
		{
			if (lengths[offset + position] == 0)
			{
				int run = 0;
				do
				{
					run++;
				}
				while (position + run < count && run < 138 && lengths[offset + position + run] == 0);

				// Runs of one or two zeros are emitted as literals. Runs of 3–10 use 17 with run-3
				// and runs of 11–138 use 18 with run-11, so 12 zeros become 18, 1.
				if (run < 3)
				{
					if (run >= 1)
					{
						output.Add(0);
					}
					if (run >= 2)
					{
						output.Add(0);
					}
				}
				else if (run < 11)
				{
					output.Add(17);
					output.Add(run - 3);
				}
				else
				{
					output.Add(18);
					output.Add(run - 11);
				}
				position += run;
			}
			else
			{
				int value = lengths[offset + position++];
				output.Add(value);

				// Counts up to six copies following the literal. Fewer than three are not consumed
				// here and are emitted on later passes, so five 5s become 5, 16, 1.
				int repeat = 0;
				while (position + repeat < count && repeat < 6 && lengths[offset + position + repeat] == value)
				{
					repeat++;
				}

				if (repeat >= 3)
				{
					output.Add(16);
					output.Add(repeat - 3);
					position += repeat;
				}
			}
		}

		return output.ToArray();
	}

	private sealed class TreeBuilder
	{
		internal static int[] BuildHuffmanLengths(int[] frequencies, int maxLength)
		{
			// Sorting the frequencies with the indices as items keeps order[i] as the symbol of
			// sorted[i].
			int[] order = new int[frequencies.Length];
			int[] sorted = new int[frequencies.Length];
			for (int i = 0; i < order.Length; i++)
			{
				order[i] = i;
			}
			Array.Copy(frequencies, sorted, frequencies.Length);
			Array.Sort<int, int>(sorted, order);

			// Zero frequencies sort to the front and are skipped, so their symbols keep length 0
			// in the result.
			int skipped = 0;
			while (skipped < sorted.Length && sorted[skipped] == 0)
			{
				skipped++;
			}

			int[] used = new int[sorted.Length - skipped];
			Array.Copy(sorted, skipped, used, 0, used.Length);

			int[] lengths;
			if (used.Length == 0)
			{
				lengths = new int[0];
			}
			else if (used.Length == 1)
			{
				lengths = new int[1];
				lengths[0] = 1;
			}
			else
			{
				lengths = PackageMerge(used, maxLength);
			}

			int[] result = new int[frequencies.Length];
			for (int i = 0; i < lengths.Length; i++)
			{
				result[order[i + skipped]] = lengths[i];
			}
			return result;
		}

		/// <summary>
		/// Runs package-merge over ascending weights: levels[k] holds the merged list for level k,
		/// and each level pairs neighbours of the level below into packages.
		/// </summary>
		private static int[] PackageMerge(int[] weights, int maxLength)
		{
			int count = weights.Length;
			int[][] levels = new int[maxLength][];
			levels[0] = weights;

			int[] packages = new int[weights.Length / 2];
			for (int i = 0; i < packages.Length; i++)
			{
				packages[i] = weights[i * 2] + weights[i * 2 + 1];
			}

			for (int level = 1; level < maxLength; level++)
			{
				int[] merged = Merge(packages, weights);
				levels[level] = merged;
				packages = new int[merged.Length / 2];
				for (int i = 0; i < packages.Length; i++)
				{
					packages[i] = merged[i * 2] + merged[i * 2 + 1];
				}
			}

			int[] lengths = new int[count];
			// Backtracks from the top level, which takes its first 2*(count-1) items; each lower
			// level takes twice as many items as packages were taken above it. Each leaf taken
			// adds one bit to its length, so weights {1,1,2,4} with maxLength 3 end with lengths
			// {3,3,2,1}.
			int active = count - 1;
			for (int level = maxLength - 1; level >= 0; level--)
			{
				int[] items = levels[level];
				int packaged = 0;
				int leaf = 0;
				for (int j = 0; j < active * 2; j++)
				{
					// Leaves are told apart from packages by value, which relies on Merge placing
					// a leaf ahead of an equal-weight package.
					if (leaf < weights.Length && weights[leaf] == items[j])
					{
						lengths[leaf]++;
						leaf++;
					}
					else
					{
						packaged++;
					}
				}
				active = packaged;
			}
			return lengths;
		}

		/// <summary>
		/// Merges two ascending arrays, and on ties the element from second goes first.
		/// </summary>
		private static int[] Merge(int[] first, int[] second)
		{
			int[] merged = new int[first.Length + second.Length];
			int i = 0;
			int j = 0;
			int k = 0;

			while (i < first.Length && j < second.Length)
			{
				if (first[i] < second[j])
				{
					merged[k++] = first[i++];
				}
				else
				{
					merged[k++] = second[j++];
				}
			}
			while (i < first.Length)
			{
				merged[k++] = first[i++];
			}
			while (j < second.Length)
			{
				merged[k++] = second[j++];
			}
			return merged;
		}
	}

	/// <summary>
	/// Pairs a code and its length with the symbol it stands for while the tree is built.
	/// </summary>
	private struct NodeSlot
	{
		internal Position Code;
		internal ushort Offset;
	}
}
