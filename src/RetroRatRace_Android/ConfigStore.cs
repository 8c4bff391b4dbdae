/*
 * Keeps string settings in memory and mirrors them to one file through IFileAccess. The
 * constructor loads the file if a listing finds it. Each Write saves the whole dictionary again
 * unless save is false. Backslash, tab, newline and carriage return are escaped, so any key or
 * value fits the one-line-per-entry format. Reads never fail: a missing key, or for ReadInt an
 * unparsable value, gives the default.
 */
using System.Collections.Generic;
using System.Text;

// Key/value settings kept in one file, one "key TAB value" a line
internal class ConfigStore : IConfigStore
{
    private IFileAccess files;
    private string folder;
    private string fileName;
    private Dictionary<string, string> values = new Dictionary<string, string>();

    public ConfigStore(IFileAccess files, string folder, string fileName)
    {
        this.files = files;
        this.folder = folder;
        this.fileName = fileName;

        Load();
    }

    public List<string> GetKeys()
    {
        return new List<string>(values.Keys);
    }

    public int ReadInt(string key, int defaultValue = 0)
    {
        int value;

        // Parsing uses the invariant culture, matching how Write formats numbers, so the file
        // reads back the same under any device locale.
        if (values.ContainsKey(key) && int.TryParse(values[key], System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value))
        {
            return value;
        }

        return defaultValue;
    }

    public string ReadString(string key, string defaultValue = "")
    {
        if (values.ContainsKey(key))
        {
            return values[key];
        }

        return defaultValue;
    }

    public void Write(string key, int value, bool save = true)
    {
        Write(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture), save);
    }

    public void Write(string key, string value, bool save = true)
    {
        values[key] = value;

        // With save false the change stays in memory until some later Write saves, which writes
        // out all pending changes too.
        if (save)
        {
            Save();
        }
    }

    private void Save()
    {
        // The whole file is rewritten from the dictionary each time, so entries removed from it
        // would not survive.
        using (System.IO.StreamWriter writer = files.OpenWriteAt(folder, fileName))
        {
            foreach (KeyValuePair<string, string> pair in values)
            {
                writer.Write(Escape(pair.Key));
                writer.Write('\t');
                writer.Write(Escape(pair.Value));
                writer.Write('\n');
            }
        }
    }

    private void Load()
    {
        // A missing file just leaves the store empty.
        if (files.ListFilesAt(folder, fileName, false).Count == 0)
        {
            return;
        }

        using (System.IO.StreamReader reader = files.OpenReadAt(folder, fileName))
        {
            string line;

            while ((line = reader.ReadLine()) != null)
            {
                int tab = line.IndexOf('\t');

                // Lines without a tab are skipped; a key seen twice keeps its last value. The
                // split is at the first tab, which is safe because escaped text contains no raw
                // tabs.
                if (tab >= 0)
                {
                    values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                }
            }
        }
    }

    private static string Escape(string text)
    {
        // Backslashes are doubled first, so the backslashes added for tab, newline and return are
        // not doubled again. A tab becomes a backslash followed by t.
        return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
    }

    private static string Unescape(string text)
    {
        StringBuilder result = new StringBuilder(text.Length);

        for (int i = 0; i < text.Length; i++)
        {
            // A lone trailing backslash is kept as is, and any other escaped character stands for
            // itself, which turns a doubled backslash back into one.
            if (text[i] == '\\' && i + 1 < text.Length)
            {
                i++;
                switch (text[i])
                {
                    case 't': result.Append('\t'); break;
                    case 'n': result.Append('\n'); break;
                    case 'r': result.Append('\r'); break;
                    default: result.Append(text[i]); break;
                }
            }
            else
            {
                result.Append(text[i]);
            }
        }

        return result.ToString();
    }
}
