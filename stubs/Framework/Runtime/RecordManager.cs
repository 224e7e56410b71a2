// Replacement for the app framework's RecordManager and RecordTable: the player's records, one JSON file per
// record table under Application.persistentDataPath (<table>.json), written at once by every SaveRecord, so a
// restart reads them back. Tables are cached in memory until Engine.Resetting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class RecordValue
{
    public string m_value;      // kept as invariant text

    public int GetInt() { return int.Parse(m_value, CultureInfo.InvariantCulture); }
}

public class RecordTable : Dictionary<string, RecordValue> { }

public static class RecordManager
{
    static readonly Dictionary<string, RecordTable> s_tables = new Dictionary<string, RecordTable>();
    static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };

    static RecordManager()
    {
        Engine.Resetting += s_tables.Clear;
    }

    static string PathOf(string tableName) { return Path.Combine(Application.persistentDataPath, tableName + ".json"); }

    public static RecordTable GetData(string tableName)
    {
        RecordTable table;
        if (!s_tables.TryGetValue(tableName, out table))
            s_tables[tableName] = table = File.Exists(PathOf(tableName))
                ? JsonSerializer.Deserialize<RecordTable>(File.ReadAllText(PathOf(tableName)), s_json) : new RecordTable();
        return table;
    }

    // value: a string, int, float or bool
    public static void SaveRecord(string tableName, string key, object value)
    {
        RecordTable table = GetData(tableName);
        table[key] = new RecordValue { m_value = Convert.ToString(value, CultureInfo.InvariantCulture) };
        File.WriteAllText(PathOf(tableName), JsonSerializer.Serialize(table, s_json));
    }

    // null when there is no such record
    static string Get(string tableName, string key)
    {
        RecordValue v;
        return GetData(tableName).TryGetValue(key, out v) ? v.m_value : null;
    }

    public static string GetStringRecord(string tableName, string key, string defaultValue = "")
    {
        return Get(tableName, key) ?? defaultValue;
    }

    public static int GetIntRecord(string tableName, string key, int defaultValue = 0)
    {
        string v = Get(tableName, key);
        return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
    }

    public static float GetFloatRecord(string tableName, string key, float defaultValue)
    {
        string v = Get(tableName, key);
        return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
    }

    public static bool GetBoolRecord(string tableName, string key, bool defaultValue = false)
    {
        string v = Get(tableName, key);
        return v == null ? defaultValue : bool.Parse(v);
    }
}
