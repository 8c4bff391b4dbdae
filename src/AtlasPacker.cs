/*
 * Collects rectangle sizes and lays them out in rows inside a target area, one pixel apart and one
 * pixel in from the edges. AddItem records each item and keeps the largest width and height seen.
 * FindBestSize tries every power-of-two size from those maxima up to 1024 per side and keeps the
 * smallest area that Pack accepts. Pack returns positions in the order the items were added, or
 * null when they do not fit.
 */
using System;
using System.Collections.Generic;

internal class AtlasPacker {
    /// <summary>
    /// Per-side limit; if the largest item exceeds it, no candidate sizes exist and FindBestSize
    /// returns false.
    /// </summary>
    private const uint MaxSize = 0x400;
    private uint maxWidth;
    private uint maxHeight;
    private List<PackItem> items = new List<PackItem>();

    public AtlasPacker() {
    }

    public void AddItem(uint width, uint height) {
        this.items.Add(new PackItem(width, height));
        if (width > this.maxWidth) {
            this.maxWidth = width;
        }
        if (height > this.maxHeight) {
            this.maxHeight = height;
        }
    }

    /// <summary>
    /// Only a strictly smaller area replaces the best, and widths form the outer loop, so a tie
    /// keeps the narrower size: for items 30x20 and 40x10, 64x32 fails, while 64x64 and 128x32 both
    /// fit with area 4096, and 64x64 wins.
    /// </summary>
    public bool FindBestSize(out uint width, out uint height) {
        List<uint> widths = new List<uint>();
        List<uint> heights = new List<uint>();
        for (uint i = 1; i <= MaxSize; i *= 2) {
            if (i >= this.maxWidth) {
                widths.Add(i);
            }
            if (i >= this.maxHeight) {
                heights.Add(i);
            }
        }
        uint bestArea = uint.MaxValue;
        uint bestWidth = 0;
        uint bestHeight = 0;
        foreach (uint candidateWidth in widths) {
            foreach (uint candidateHeight in heights) {
                if ((this.Pack(candidateWidth, candidateHeight) != null) && ((candidateWidth * candidateHeight) < bestArea)) {
                    bestArea = candidateWidth * candidateHeight;
                    bestWidth = candidateWidth;
                    bestHeight = candidateHeight;
                }
            }
        }
        width = bestWidth;
        height = bestHeight;
        if (bestWidth == 0) {
            return false;
        }
        return true;
    }

    public List<PackPosition> Pack(uint width, uint height) {
        List<PackPosition> list = new List<PackPosition>();
        uint x = 1;
        uint y = 1;
        uint rowHeight = 0;
        Logger.Instance.LogWarning(string.Concat(new object[] { StringTable.Get(35050), width, StringTable.Get(3247), height }));
        foreach (PackItem item in this.items) {
            // Wrap to a new row when the item and its right gap cross the edge; an item that
            // cannot fit even at x=1 with both gaps makes the whole width fail.
            if ((x + item.Width) + 1 > width) {
                if (item.Width + 2 > width) {
                    Logger.Instance.LogWarning(StringTable.Get(35098));
                    return null;
                }
                x = 1;
                y += rowHeight + 1;
                rowHeight = 0;
            }
            list.Add(new PackPosition(x, y));
            x += item.Width + 1;
            if (item.Height > rowHeight) {
                rowHeight = item.Height;
            }
        }
        // Height is checked only after all rows are placed, counting the last row and a bottom
        // gap.
        if (y + rowHeight + 1 <= height) {
            Logger.Instance.LogWarning(string.Concat(new object[] { StringTable.Get(35104), width * height, StringTable.Get(35157), y + rowHeight + 1 }));
            return list;
        }
        Logger.Instance.LogWarning(StringTable.Get(35143));
        return null;
    }

    private struct PackItem {
        public uint Width;
        public uint Height;
        public PackItem(uint width, uint height) {
            this.Width = width;
            this.Height = height;
        }
    }

    private class PackingException : ApplicationException {
        public PackingException() {
        }
    }

    public struct PackPosition {
        public uint X;
        public uint Y;
        public PackPosition(uint x, uint y) {
            this.X = x;
            this.Y = y;
        }
    }
}
