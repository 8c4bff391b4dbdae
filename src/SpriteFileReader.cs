/// <summary>
/// Parses a sprite file as SpriteFileWriter lays it out. The constructor consumes the header and
/// optional font block, and ReadFrame then reads frames in file order from the current position.
/// </summary>
internal sealed class SpriteFileReader {
    private System.IO.BinaryReader reader;
    private int flags;
    private uint frameCount;
    private uint width;
    private uint height;
    private uint fontSize;
    private float ascent;
    private float descent;
    private System.Collections.Generic.List<KerningPair> glyphs;
    private uint tightening;

    public SpriteFileReader(System.IO.Stream stream) {
        using (new ScopedTrace(StringTable.Get(47037), StringTable.Get(47037), "")) {
            this.reader = new System.IO.BinaryReader(stream);
            byte magic1 = this.reader.ReadByte();
            byte magic2 = this.reader.ReadByte();
            byte magic3 = this.reader.ReadByte();
            // The three leading bytes must equal those WriteHeader emits. Any other value is
            // rejected before any field is read.
            if (((magic1 != 0x53) || (magic2 != 80)) || (magic3 != 0x52)) {
                throw new EngineException(StringTable.Get(47020));
            }
            // The fourth header byte is written as zero and skipped without a check.
            this.reader.ReadByte();
            this.flags = this.reader.ReadInt32();
            this.frameCount = this.reader.ReadUInt32();
            this.width = this.reader.ReadUInt32();
            this.height = this.reader.ReadUInt32();
            // Flag bit 1 marks a font block. Without it, Glyphs stays null and the font properties
            // keep their defaults.
            if ((this.flags & 1) != 0) {
                this.ReadFontData();
            }
            byte end1 = this.reader.ReadByte();
            byte end2 = this.reader.ReadByte();
            byte end3 = this.reader.ReadByte();
            // This trailer follows the optional font block. Consuming the wrong number of font
            // bytes lands here and throws.
            if (((end1 != 0x53) || (end2 != 80)) || (end3 != 0x42)) {
                throw new EngineException(StringTable.Get(47052));
            }
        }
    }

    private void ReadFontData() {
        using (new ScopedTrace(StringTable.Get(47037), StringTable.Get(34835), "")) {
            byte magic1 = this.reader.ReadByte();
            byte magic2 = this.reader.ReadByte();
            byte magic3 = this.reader.ReadByte();
            if (((magic1 != 70) || (magic2 != 0x4e)) || (magic3 != 0x54)) {
                throw new EngineException(StringTable.Get(34826));
            }
            this.fontSize = this.reader.ReadUInt32();
            this.ascent = this.reader.ReadSingle();
            this.descent = this.reader.ReadSingle();
            this.glyphs = new System.Collections.Generic.List<KerningPair>();
            uint value = this.reader.ReadUInt32();
            for (uint i = 0; i < value; i++) {
                // C# evaluates arguments left to right, so the read order is left char, right
                // char, spacing, matching WriteFontData.
                this.glyphs.Add(new KerningPair(this.reader.ReadChar(), this.reader.ReadChar(), this.reader.ReadSingle()));
            }
            this.tightening = this.reader.ReadUInt32();
        }
    }

    public uint FrameCount {
        get { return this.frameCount; }
    }

    public bool IsAnimated {
        get { return ((this.flags & 2) != 0); }
    }

    public uint Width {
        get { return this.width; }
    }

    public uint Height {
        get { return this.height; }
    }

    public bool HasFontData {
        get { return ((this.flags & 1) != 0); }
    }

    public uint FontSize {
        get { return this.fontSize; }
    }

    public float Ascent {
        get { return this.ascent; }
    }

    public float Descent {
        get { return this.descent; }
    }

    public System.Collections.Generic.List<KerningPair> Glyphs {
        get { return this.glyphs; }
    }

    public uint Tightening {
        get { return this.tightening; }
    }

    /// <summary>
    /// Each row is a series of (skip, count, count RGBA pixels) entries closed by -1. The loop ends
    /// after height row terminators, so a zero-height frame reads no rows.
    /// </summary>
    public PixelCanvas ReadFrame(out uint offsetX, out uint offsetY) {
        int width = this.reader.ReadInt32();
        int height = this.reader.ReadInt32();
        offsetX = this.reader.ReadUInt32();
        offsetY = this.reader.ReadUInt32();
        float centerX = this.reader.ReadSingle();
        float centerY = this.reader.ReadSingle();
        PixelCanvas canvas = new PixelCanvas((uint)width, (uint)height, centerX, centerY, true);
        int x = 0;
        int y = 0;
        while (y < height) {
            int run = this.reader.ReadInt32();
            if (run == -1) {
                x = 0;
                y++;
            } else {
                // run is a count of transparent pixels to skip; those stay as PixelCanvas created
                // them.
                x += run;
                int count = this.reader.ReadInt32();
                if (count > 0) {
                    for (int index = 0; index < count; index++) {
                        byte red = this.reader.ReadByte();
                        byte green = this.reader.ReadByte();
                        byte blue = this.reader.ReadByte();
                        byte alpha = this.reader.ReadByte();
                        canvas.SetPixel((uint) x, (uint) y, new Rgba(red, green, blue, alpha));
                        x++;
                    }
                }
            }
        }
        return canvas;
    }

    public static readonly string ResourcePath = StringTable.Get(34911);
}
