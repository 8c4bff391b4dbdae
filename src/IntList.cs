using System;

// A growable list of ints, handed out as an array when done.
internal sealed class IntList
{
	private int[] items = new int[16];
	private int count;

	internal void Add(int value)
	{
		if (count == items.Length)
		{
			Array.Resize(ref items, items.Length * 2);
		}
		items[count++] = value;
	}

	internal int[] ToArray()
	{
		int[] result = new int[count];
		Array.Copy(items, result, count);
		return result;
	}
}
