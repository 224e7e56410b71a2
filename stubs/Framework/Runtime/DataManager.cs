// Replacement for the app framework's DataManager, DataTable and SingleData: read-only tables from
// <Engine.ResourcesPath>/Data/<name>.txt (UTF-8, tab-separated; first row the column names, first column the
// row key; '|' between array items; an empty cell reads as null / 0 / false / an empty array), cached by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class DataManager
{
    static readonly Dictionary<string, DataTable> s_tables = new Dictionary<string, DataTable>();

    static DataManager()
    {
        Engine.Resetting += s_tables.Clear;
    }

    public static DataTable GetData(string name)
    {
        DataTable table;
        if (!s_tables.TryGetValue(name, out table))
            s_tables[name] = table = new DataTable(name, File.ReadAllText(Path.Combine(Engine.ResourcesPath, "Data", name + ".txt")));
        return table;
    }
}

public class DataTable
{
    public List<string> TableIDs = new List<string>();     // row keys in file order
    readonly Dictionary<string, SingleData> m_lines = new Dictionary<string, SingleData>();

    internal DataTable(string name, string text)
    {
        string[] rows = text.Replace("\r", "").Split('\n');
        string[] columns = rows[0].Split('\t');
        foreach (string row in rows.Skip(1).Where(r => r.Trim() != ""))
        {
            string[] cells = row.Split('\t');
            SingleData line = new SingleData(name, cells[0]);
            for (int i = 0; i < columns.Length; i++) line.m_cells[columns[i]] = i < cells.Length ? cells[i] : "";
            TableIDs.Add(cells[0]);
            m_lines[cells[0]] = line;
        }
    }

    public bool ContainsKey(string key) { return m_lines.ContainsKey(key); }

    // null for a key the table lacks
    public SingleData GetLineFromKey(string key)
    {
        SingleData line;
        return m_lines.TryGetValue(key, out line) ? line : null;
    }
}

// One row. Reading a column the table lacks is an error naming the table, row and column.
public class SingleData
{
    readonly string m_tableName, m_key;
    internal readonly Dictionary<string, string> m_cells = new Dictionary<string, string>();

    internal SingleData(string tableName, string key) { m_tableName = tableName; m_key = key; }

    string Cell(string column)
    {
        string v;
        if (!m_cells.TryGetValue(column, out v))
            throw new KeyNotFoundException("Data table '" + m_tableName + "' has no column '" + column + "' (row " + m_key + ")");
        return v;
    }

    public string GetString(string column) { string v = Cell(column); return v == "" ? null : v; }
    public int GetInt(string column) { string v = Cell(column); return v == "" ? 0 : int.Parse(v, CultureInfo.InvariantCulture); }
    public float GetFloat(string column) { string v = Cell(column); return v == "" ? 0 : float.Parse(v, CultureInfo.InvariantCulture); }
    public bool GetBool(string column) { string v = Cell(column); return v == "1" || v != "" && v != "0" && bool.Parse(v); }
    public string[] GetStringArray(string column) { string v = Cell(column); return v == "" ? new string[0] : v.Split('|'); }
    public int[] GetIntArray(string column)
    {
        return GetStringArray(column).Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
    }
}
