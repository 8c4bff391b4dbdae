using System.Globalization;
using System.Xml;

// Writes an entity's (or the map's) values as attributes of the element being written.
class XmlSettingsWriter : ISettingsWriter
{
    private XmlWriter writer;

    public XmlSettingsWriter(XmlWriter writer)
    {
        this.writer = writer;
    }

    public void WriteString(string key, string value)
    {
        writer.WriteAttributeString(key, value);
    }

    public void WriteFloat(string key, float value)
    {
        writer.WriteAttributeString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public void WriteBool(string key, bool value)
    {
        writer.WriteAttributeString(key, value ? bool.TrueString : bool.FalseString);
    }
}
