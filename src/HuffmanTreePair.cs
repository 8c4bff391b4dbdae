// The literal/length and the distance decode trees of one deflate block.
internal sealed class HuffmanTreePair
{
	internal HuffmanNode Literals;
	internal HuffmanNode Distances;
}
