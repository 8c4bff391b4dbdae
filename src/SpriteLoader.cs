/*
 * Loads a sprite resource fully into memory, parses it with SpriteFileReader and reports its
 * contents to an IRoomVisitor under one id. Animated files are assembled into a single sheet, with
 * their cells also reported one by one. Other files report each frame as a tile. Font data, when
 * flagged, is reported last.
 */
using System;

internal sealed class SpriteLoader {
    private string path;
    private bool repeat;
    private bool nearest;

    public SpriteLoader(string path, bool repeat, bool nearest) {
        this.path = path;
        this.repeat = repeat;
        this.nearest = nearest;
    }

    public void LoadInto(uint id, IRoomVisitor visitor) {
        using (new ScopedTrace(StringTable.Get(34907), StringTable.Get(34930), this.path)) {
            byte[] buffer2;
            // The whole resource is buffered, so parsing reads from a read-only MemoryStream after
            // the source stream is closed.
            using (System.IO.Stream stream = Services.Input.OpenResource(this.path, new string[] { SpriteFileReader.ResourcePath })) {
                buffer2 = this.ReadAll(stream);
            }
            using (System.IO.MemoryStream stream2 = new System.IO.MemoryStream(buffer2, false)) {
                SpriteFileReader file = new SpriteFileReader(stream2);
                if (file.IsAnimated) {
                    uint offsetX;
                    uint offsetY;
                    // The first frame sets the sheet's base size and center and is copied at its
                    // offset, but it is not passed to VisitCell; cells are reported from index 1.
                    PixelCanvas frame = file.ReadFrame(out offsetX, out offsetY);
                    PixelCanvas sheet = new PixelCanvas(file.Width, file.Height, false);
                    sheet.BaseWidth = frame.BaseWidth;
                    sheet.BaseHeight = frame.BaseHeight;
                    sheet.CenterX = frame.CenterX;
                    sheet.CenterY = frame.CenterY;
                    frame.CopyRegion(0, 0, frame.BaseWidth, frame.BaseHeight, sheet, offsetX, offsetY);
                    for (uint i = 1; i < file.FrameCount; i++) {
                        frame = file.ReadFrame(out offsetX, out offsetY);
                        visitor.VisitCell(id, i, frame, offsetX, offsetY);
                        frame.CopyRegion(0, 0, frame.BaseWidth, frame.BaseHeight, sheet, offsetX, offsetY);
                    }
                    // The sheet is handed over only after every frame has been copied into it.
                    visitor.VisitRow(id, sheet, 1, 1, this.repeat, this.nearest);
                } else {
                    for (uint j = 0; j < file.FrameCount; j++) {
                        uint tileX;
                        uint tileY;
                        // Frames are read in order; the returned offsets are not passed on for
                        // tiles.
                        PixelCanvas tile = file.ReadFrame(out tileX, out tileY);
                        visitor.VisitTile(id, j, tile, this.repeat, this.nearest);
                    }
                }
                if (file.HasFontData) {
                    visitor.VisitZone(id, file.FontSize, file.Ascent, file.Descent, file.Glyphs, file.Tightening);
                }
            }
        }
    }

    private byte[] ReadAll(System.IO.Stream stream) {
        using (new ScopedTrace(StringTable.Get(34907), StringTable.Get(34918), "")) {
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
            byte[] buffer = new byte[0];
            // Reads 32768-byte chunks until an empty one comes back; the first chunk is kept as
            // is, and each later one is appended by copying both into a new array. An empty stream
            // yields an empty array.
            byte[] buffer2 = reader.ReadBytes(0x8000);
            while (buffer2.Length != 0) {
                if (buffer.Length == 0) {
                    buffer = buffer2;
                } else {
                    byte[] dst = new byte[buffer.Length + buffer2.Length];
                    System.Buffer.BlockCopy(buffer, 0, dst, 0, buffer.Length);
                    System.Buffer.BlockCopy(buffer2, 0, dst, buffer.Length, buffer2.Length);
                    buffer = dst;
                }
                buffer2 = reader.ReadBytes(0x8000);
            }
            return buffer;
        }
    }
}
