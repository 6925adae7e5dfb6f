// Stand-in for Easy Save 2 (ES2): ES2Writer collects tag -> typed value entries and Save() writes them as one binary file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class ES2Writer
{
    private readonly string m_path;
    private readonly Dictionary<string, byte[]> m_entries = new Dictionary<string, byte[]>();

    private ES2Writer(string path)
    {
        m_path = ES2.FullPath(path);
    }

    public static ES2Writer Create(string path)
    {
        return new ES2Writer(path);
    }

    // The value is stored by its runtime type, so Write<object>(boxed value) works too.
    public void Write<T>(T value, string tag)
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        Encode(writer, value);
        writer.Flush();
        m_entries[tag] = stream.ToArray();
    }

    public void Write<T>(List<T> value, string tag)
    {
        Write<object>(value, tag);
    }

    // Writes every tag written so far (a later write of a tag replaces the earlier one).
    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_path)));
        using (BinaryWriter writer = new BinaryWriter(File.Create(m_path)))
        {
            writer.Write(ES2.kMagic);
            writer.Write(m_entries.Count);
            foreach (KeyValuePair<string, byte[]> entry in m_entries)
            {
                writer.Write(entry.Key);
                writer.Write(entry.Value.Length);
                writer.Write(entry.Value);
            }
        }
    }

    // Type codes: n null, b bool, i int, f float, s string, e enum, 3 Vector3, q Quaternion,
    // t Transform (world position, world rotation, local scale), L list/array, D dictionary.
    private static void Encode(BinaryWriter w, object v)
    {
        if (v == null) { w.Write('n'); }
        else if (v is bool) { w.Write('b'); w.Write((bool)v); }
        else if (v is int) { w.Write('i'); w.Write((int)v); }
        else if (v is float) { w.Write('f'); w.Write((float)v); }
        else if (v is string) { w.Write('s'); w.Write((string)v); }
        else if (v is Enum) { w.Write('e'); w.Write(Convert.ToInt64(v)); }
        else if (v is Vector3) { Vector3 p = (Vector3)v; w.Write('3'); Floats(w, p.x, p.y, p.z); }
        else if (v is Quaternion) { Quaternion q = (Quaternion)v; w.Write('q'); Floats(w, q.x, q.y, q.z, q.w); }
        else if (v is Transform)
        {
            Transform t = (Transform)v;
            Vector3 p = t.position;
            Quaternion q = t.rotation;
            Vector3 s = t.localScale;
            w.Write('t');
            Floats(w, p.x, p.y, p.z, q.x, q.y, q.z, q.w, s.x, s.y, s.z);
        }
        else if (v is IDictionary)
        {
            IDictionary d = (IDictionary)v;
            w.Write('D');
            w.Write(d.Count);
            foreach (DictionaryEntry e in d)
            {
                Encode(w, e.Key);
                Encode(w, e.Value);
            }
        }
        else if (v is IEnumerable)
        {
            List<object> items = ((IEnumerable)v).Cast<object>().ToList();
            w.Write('L');
            w.Write(items.Count);
            foreach (object item in items)
            {
                Encode(w, item);
            }
        }
        else
        {
            throw new NotSupportedException("ES2 cannot write a value of type " + v.GetType());
        }
    }

    private static void Floats(BinaryWriter w, params float[] values)
    {
        foreach (float f in values)
        {
            w.Write(f);
        }
    }
}
