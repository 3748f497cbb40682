// Reads table collections (the text format written at the top of UtTable.cs) into named tables.
using System.Collections.Generic;
using System.Text;

public static class UtDataIO
{
	public static void TableCollectionResAssign(byte[] inData, Dictionary<string, UtTable> inTables)
	{
		UtTable table = null;
		string name = null;
		foreach (string raw in Encoding.UTF8.GetString(inData).Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.Trim().Length == 0 || line.StartsWith("//"))
				continue;
			if (line.StartsWith("[") && line.EndsWith("]"))
			{
				name = line.Substring(1, line.Length - 2);
				table = null;
			}
			else if (table == null && name != null)
			{
				table = new UtTable(line);
				inTables[name] = table;
			}
			else if (table != null)
				table.AddRecord(line);
		}
	}
}
