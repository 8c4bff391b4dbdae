// One node of a Huffman decode tree: a leaf holds a symbol, an inner node
// leads on through Zero or One by the next bit read.
internal sealed class HuffmanNode
{
	internal bool IsLeaf;
	internal ushort Symbol;
	internal HuffmanNode Zero;
	internal HuffmanNode One;
}
