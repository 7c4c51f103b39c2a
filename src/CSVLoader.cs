using System.Collections.Generic;

/// <summary>
/// Reads the comma separated tables. The first line names the columns and is left out, so row 0 is
/// the first data row.
/// </summary>
public static class CSVLoader {

	public static List<string[]> LoadCSVtoList(string text) {
		List<string[]> rows = new List<string[]>();
		string[] lines = text.Split('\n');
		for (int i = 1; i < lines.Length; i++) {
			string line = lines[i].TrimEnd('\r');
			if (line.Trim().Length == 0)
				continue;
			rows.Add(line.Split(','));
		}
		return rows;
	}
}
