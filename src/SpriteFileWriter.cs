/*
 * Writes a sprite file through a BinaryWriter. Each constructor immediately emits a header with
 * flags, frame count and size, then an optional font block, then an end marker. Frames are
 * appended afterwards with Write or WriteFrame. Each pixel row is run-length encoded by alpha,
 * alternating transparent-pixel counts with opaque runs and their raw 4-byte pixel data.
 */
using System;
using System.IO;

internal class SpriteFileWriter {
    /// <summary>
    /// Header flag bits; the font constructor always sets FlagHasFontData, and either constructor
    /// adds FlagAnimated when asked.
    /// </summary>
    public const int FlagHasFontData = 1;
    public const int FlagAnimated = 2;

    public SpriteFileWriter(Stream stream, uint frameCount, bool animated, uint width, uint height) {
        this.writer = new BinaryWriter(stream);
        int flags = 0;
        if (animated) {
            flags |= 2;
        }
        this.WriteHeader(flags, frameCount, width, height);
        this.WriteEnd();
    }

    public SpriteFileWriter(Stream stream, uint frameCount, bool animated, uint width, uint height, uint fontSize, float ascent, float descent, System.Collections.Generic.List<KerningPair> glyphs, uint tightening) {
        this.writer = new BinaryWriter(stream);
        int flags = 1;
        if (animated) {
            flags |= 2;
        }
        this.WriteHeader(flags, frameCount, width, height);
        this.WriteFontData(fontSize, ascent, descent, glyphs, tightening);
        this.WriteEnd();
    }

    private void WriteHeader(int flags, uint frameCount, uint width, uint height) {
        // Fixed four-byte signature, followed by flags, frame count, width and height as 4-byte
        // values.
        this.writer.Write((byte) 0x53);
        this.writer.Write((byte) 80);
        this.writer.Write((byte) 0x52);
        this.writer.Write((byte) 0);
        this.writer.Write(flags);
        this.writer.Write(frameCount);
        this.writer.Write(width);
        this.writer.Write(height);
    }

    private void WriteFontData(uint fontSize, float ascent, float descent, System.Collections.Generic.List<KerningPair> glyphs, uint tightening) {
        // Three marker bytes, then size, ascent, descent and a pair count, then each pair's two
        // characters and spacing, with tightening written last.
        this.writer.Write((byte) 70);
        this.writer.Write((byte) 0x4e);
        this.writer.Write((byte) 0x54);
        this.writer.Write(fontSize);
        this.writer.Write(ascent);
        this.writer.Write(descent);
        this.writer.Write((uint) glyphs.Count);
        foreach (KerningPair pair in glyphs) {
            this.writer.Write(pair.Left);
            this.writer.Write(pair.Right);
            this.writer.Write(pair.Spacing);
        }
        this.writer.Write(tightening);
    }

    private void WriteEnd() {
        this.writer.Write((byte) 0x53);
        this.writer.Write((byte) 80);
        this.writer.Write((byte) 0x42);
    }

    public void Write(PixelCanvas canvas) {
        this.WriteFrame(canvas, 0, 0);
    }

    public void WriteFrame(PixelCanvas canvas, uint offsetX, uint offsetY) {
        // Each frame begins with its size, placement offset and center, followed by the encoded
        // rows.
        this.writer.Write(canvas.Width);
        this.writer.Write(canvas.Height);
        this.writer.Write(offsetX);
        this.writer.Write(offsetY);
        this.writer.Write(canvas.CenterX);
        this.writer.Write(canvas.CenterY);
        uint count = 0;
        uint start = 0;
        RunState state = RunState.Clear;
        byte[] buffer = canvas.GetBytes();
        uint offset = 0;
        for (uint i = 0; i < canvas.Height; i++) {
            offset = (canvas.Width * 4) * i;
            for (uint j = 0; j < canvas.Width; j++) {
                // Alpha is the fourth byte of each 4-byte pixel; offset restarts at Width*4*i for
                // every row.
                byte alpha = buffer[(int) offset + 3];
                if (state == RunState.Clear) {
                    // At the first opaque pixel, the pending transparent count (possibly 0) is
                    // written; control then falls into the Solid branch, which counts this same
                    // pixel.
                    if (alpha != 0) {
                        this.writer.Write(count);
                        start = offset;
                        count = 0;
                        state = RunState.Solid;
                    } else {
                        count++;
                    }
                }
                if (state == RunState.Solid) {
                    if (alpha == 0) {
                        this.writer.Write(count);
                        this.writer.Write(buffer, (int) start, ((int) count) * 4);
                        start = 0;
                        state = RunState.Clear;
                        // Starts at 1 because the current transparent pixel begins the next clear
                        // run.
                        count = 1;
                    } else {
                        count++;
                    }
                }
                offset += 4;
            }
            // A trailing opaque run is flushed, but a trailing transparent run is not written; the
            // row then ends with -1 as a 4-byte int. Example: alphas 0,255,255,0 write 1, 2, the 8
            // bytes of the two opaque pixels, then -1.
            if (state == RunState.Solid) {
                this.writer.Write(count);
                this.writer.Write(buffer, (int) start, ((int) count) * 4);
            }
            this.writer.Write(-1);
            start = 0;
            count = 0;
            state = RunState.Clear;
        }
    }

    private BinaryWriter writer;
    public static readonly string ResourcePath = SpriteFileReader.ResourcePath;

    private enum RunState {
        Clear,
        Solid
    }
}
