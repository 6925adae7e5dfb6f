// Stand-in for Easy Save 2 (ES2): ES2Reader loads a file written by ES2Writer and reads back each tag's value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class ES2Reader
{
    private readonly string m_path;
    private readonly Dictionary<string, byte[]> m_entries = new Dictionary<string, byte[]>();

    private ES2Reader(string path)
    {
        m_path = ES2.FullPath(path);
        using (BinaryReader reader = new BinaryReader(File.OpenRead(m_path)))
        {
            if (reader.ReadString() != ES2.kMagic)
            {
                throw new IOException("ES2: " + m_path + " is not an ES2 save file");
            }
            for (int i = reader.ReadInt32(); i > 0; --i)
            {
                string tag = reader.ReadString();
                m_entries[tag] = reader.ReadBytes(reader.ReadInt32());
            }
        }
    }

    // Throws if the file does not exist, as ES2 does.
    public static ES2Reader Create(string path)
    {
        return new ES2Reader(path);
    }

    // The file is read whole and closed by Create, so there is nothing left to release.
    public void Dispose()
    {
    }

    public bool TagExists(string tag)
    {
        return m_entries.ContainsKey(tag);
    }

    // A Transform read this way is a new GameObject's, as in ES2.
    public T Read<T>(string tag)
    {
        return (T)Decode(Open(tag, '\0'), typeof(T));
    }

    // Self-assigning read: fills the given Transform's position, rotation and scale.
    public void Read<T>(string tag, T target) where T : class
    {
        BinaryReader r = Open(tag, 't');
        Fill(r, (Transform)(object)target);
    }

    public List<T> ReadList<T>(string tag)
    {
        BinaryReader r = Open(tag, 'L');
        List<T> list = new List<T>();
        for (int i = r.ReadInt32(); i > 0; --i)
        {
            list.Add((T)Decode(r, typeof(T)));
        }
        return list;
    }

    public T[] ReadArray<T>(string tag)
    {
        return ReadList<T>(tag).ToArray();
    }

    public Dictionary<K, V> ReadDictionary<K, V>(string tag)
    {
        BinaryReader r = Open(tag, 'D');
        Dictionary<K, V> dictionary = new Dictionary<K, V>();
        for (int i = r.ReadInt32(); i > 0; --i)
        {
            K key = (K)Decode(r, typeof(K));
            dictionary[key] = (V)Decode(r, typeof(V));
        }
        return dictionary;
    }

    // Missing tag or a value of another kind: throws, as ES2 does (callers guard with TagExists).
    private BinaryReader Open(string tag, char kind)
    {
        byte[] bytes;
        if (!m_entries.TryGetValue(tag, out bytes))
        {
            throw new KeyNotFoundException("ES2: tag \"" + tag + "\" was not found in " + m_path);
        }
        BinaryReader r = new BinaryReader(new MemoryStream(bytes));
        if (kind != '\0' && r.ReadChar() != kind)
        {
            throw new InvalidCastException("ES2: tag \"" + tag + "\" in " + m_path + " does not hold that kind of value");
        }
        return r;
    }

    private static object Decode(BinaryReader r, Type type)
    {
        object v;
        switch (r.ReadChar())
        {
            case 'n': return null;
            case 'b': v = r.ReadBoolean(); break;
            case 'i': v = r.ReadInt32(); break;
            case 'f': v = r.ReadSingle(); break;
            case 's': v = r.ReadString(); break;
            case 'e': v = r.ReadInt64(); break;
            case '3': v = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); break;
            case 'q': v = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); break;
            case 't': return Fill(r, new GameObject().transform);
            default: throw new InvalidCastException("ES2: the value is not a " + type);
        }
        if (type.IsEnum)
        {
            return Enum.ToObject(type, v);
        }
        return type.IsInstanceOfType(v) ? v : Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
    }

    private static Transform Fill(BinaryReader r, Transform t)
    {
        t.position = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
        t.rotation = new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
        t.localScale = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
        return t;
    }
}
