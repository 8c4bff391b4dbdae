using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

// The game's text table: one embedded resource of "id<TAB>text" lines,
// where "\n" and "\t" in a text stand for a line break and a tab.
public static class StringTable
{
	private static Dictionary<int, string> texts;

	public static string Get(int id)
	{
		if (texts == null) {
			texts = Load();
		}
		string text;
		if (!texts.TryGetValue(id, out text)) {
			throw new KeyNotFoundException("StringTable has no text " + id);
		}
		return text;
	}

	private static Dictionary<int, string> Load()
	{
		Dictionary<int, string> table = new Dictionary<int, string>();
		using (Stream stream = typeof(StringTable).Assembly.GetManifestResourceStream("StringTable.txt"))
		using (StreamReader reader = new StreamReader(stream)) {
			string line;
			while ((line = reader.ReadLine()) != null) {
				int tab = line.IndexOf('\t');
				if (tab <= 0) {
					continue;
				}
				string text = line.Substring(tab + 1).Replace("\\n", "\n").Replace("\\t", "\t");
				table[int.Parse(line.Substring(0, tab))] = text;
			}
		}
		return table;
	}
}
