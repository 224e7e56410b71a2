// Replacement for the app framework's DataGenerateManager<T>: a row of a table as a T, its m_<column> fields filled
// from the table named by T's class name without "Generate" (itemGenerate -> item), m_key = the row key; cached per key.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class DataGenerateManager<T> where T : new()
{
    static readonly Dictionary<string, T> s_datas = new Dictionary<string, T>();

    static DataGenerateManager()
    {
        Engine.Resetting += s_datas.Clear;
    }

    // default(T) (null) for a key the table lacks
    public static T GetData(string key)
    {
        T data;
        if (s_datas.TryGetValue(key, out data)) return data;
        SingleData line = DataManager.GetData(typeof(T).Name.Replace("Generate", "")).GetLineFromKey(key);
        if (line == null) return default(T);
        data = new T();
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.Name.StartsWith("m_")) f.SetValue(data, f.Name == "m_key" ? key : Read(line, f.FieldType, f.Name.Substring(2)));
        return s_datas[key] = data;
    }

    static object Read(SingleData line, Type type, string column)
    {
        if (type == typeof(int)) return line.GetInt(column);
        if (type == typeof(bool)) return line.GetBool(column);
        return line.GetString(column);
    }
}
