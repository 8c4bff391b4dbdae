using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Contains all pollable strings (wordlist) of gelview core.
/// </summary>
internal class TextTable : IGridBuffer
{
    /// <summary>
    /// Each id owns one StringBuilder. BuildLabel hands out the stored instance, so edits by
    /// callers change the table.
    /// </summary>
    private Dictionary<uint, StringBuilder> labels;

    /// <summary>
    /// Greatest possible char-id in wordlist
    /// </summary>
    public static uint DefaultId
    {
        get
        {
            // Reserved id answered by BuildLabel before lookup. The defaults use the ids just
            // above it.
            return 2000000000;
        }
    }

    /// <summary>
    /// Text for the greatest possible char-id
    /// </summary>
    private readonly StringBuilder charsetText = new StringBuilder(StringTable.Get(3960));

    /// <summary>
    /// For all unknown char-ids
    /// </summary>
    private readonly StringBuilder unknownText = new StringBuilder(StringTable.Get(3970));

    public TextTable()
    {
        this.LoadDefaults();
    }

    /// <summary>
    /// Reset list content and re-add content
    /// </summary>
    public void LoadDefaults()
    {
        // Replaces the dictionary, dropping anything added with SetLabel since.
        this.labels = new Dictionary<uint, StringBuilder>();

        // GelView Core
        this.SetLabel(2000000001, StringTable.Get(4029));
        this.SetLabel(2000000002, StringTable.Get(4025));
        this.SetLabel(2000000003, StringTable.Get(4007));
        this.SetLabel(2000000004, StringTable.Get(4002));
        this.SetLabel(2000000005, StringTable.Get(11787));
        this.SetLabel(2000000006, StringTable.Get(4011));
        this.SetLabel(2000000007, StringTable.Get(4051));
        this.SetLabel(2000000008, StringTable.Get(4057));
        this.SetLabel(2000000009, StringTable.Get(4037));
        this.SetLabel(2000000010, StringTable.Get(4042));
        this.SetLabel(2000000011, StringTable.Get(8242));
        this.SetLabel(2000000012, StringTable.Get(8209));
    }

    /// <summary>
    /// All content in array form
    /// </summary>
    public uint[] Cells
    {
        get
        {
            return this.labels.Keys.ToArray();
        }
    }

    /// <summary>
    /// Test wordlist id
    /// </summary>
    public bool IsOccupied(uint id)
    {
        return this.labels.Keys.Contains(id);
    }

    /// <summary>
    /// Add to wordlist
    /// </summary>
    public void SetLabel(uint id, string text)
    {
        // An existing entry with the same id is replaced.
        this.labels[id] = new StringBuilder(text);
    }

    /// <summary>
    /// Polling method
    /// </summary>
    public StringBuilder BuildLabel(uint id)
    {
        // Checked first, so this id is answered even if a label was stored under it.
        if (id == TextTable.DefaultId)
        {
            return charsetText;
        }

        if (!this.labels.Keys.Contains(id))
        {
            // All unknown ids share this one instance.
            return this.unknownText;
        }

        return this.labels[id];
    }
}
