/*
 * Reads typed values from the attributes of one map element. An absent attribute returns the
 * caller's default, and a present but unparsable one throws EntityDefinitionException. Attribute
 * text may first have variable names replaced.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

// Reads an entity's (or the map's) values from the attributes of its map element.
class XmlSettingsReader : ISettingsReader
{
    private XmlElement element;
    private Dictionary<string, string> variables;

    public XmlSettingsReader(XmlElement element, Dictionary<string, string> variables)
    {
        this.element = element;
        this.variables = variables;
    }

    private string GetValue(string key)
    {
        // Absence is what yields the default; a present attribute is always parsed.
        if (!element.HasAttribute(key))
        {
            return null;
        }
        string value = element.GetAttribute(key);
        if (variables != null)
        {
            // Plain text replacements run in the dictionary's enumeration order, so one
            // replacement's output can be changed again by a later one.
            foreach (KeyValuePair<string, string> variable in variables)
            {
                value = value.Replace(variable.Key, variable.Value);
            }
        }
        return value;
    }

    private EntityDefinitionException BadValue(string key, string value)
    {
        return new EntityDefinitionException(string.Format("'{0}' is not a valid value for {1}.", value, key));
    }

    public string ReadString(string key, string defaultValue = "")
    {
        string value = GetValue(key);
        return value == null ? defaultValue : value;
    }

    public int ReadInt(string key, int defaultValue = 0)
    {
        string value = GetValue(key);
        if (value == null)
        {
            return defaultValue;
        }
        int result;
        // The invariant culture keeps parsing independent of the device's language; a sign and
        // surrounding whitespace are accepted.
        if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            throw BadValue(key, value);
        }
        return result;
    }

    public float ReadFloat(string key, float defaultValue = 0f)
    {
        string value = GetValue(key);
        if (value == null)
        {
            return defaultValue;
        }
        float result;
        // Uses a dot as the decimal separator, so "1.5" parses the same on every device.
        if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            throw BadValue(key, value);
        }
        return result;
    }

    public bool ReadBool(string key, bool defaultValue = false)
    {
        string value = GetValue(key);
        if (value == null)
        {
            return defaultValue;
        }
        bool result;
        // Accepts "True" or "false" in any letter case, which covers what XmlSettingsWriter
        // writes.
        if (!bool.TryParse(value, out result))
        {
            throw BadValue(key, value);
        }
        return result;
    }
}
