/*
 * Keeps an event's values in a dictionary keyed by name, with null standing for a missing entry.
 * serialize writes the entry count and then, for each entry, the key followed by a tagged value
 * from the base _WriteValue. restore reads them back in the same order through _ReadValue, and
 * dump renders each entry through _DumpValue.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 按名字存放数据的 NiceData
/// 序列格式: 个数, 每项 名字 类型 值
/// 按钮上的数据随界面一起复制 (Instantiate)
/// </summary>
[System.Serializable]
public class NiceData : tNiceData
{
    public Dictionary<string, object> mDataMap = new Dictionary<string, object>();

    public override object getObject(string key)
    {
        object value;
        // TryGetValue leaves value null for a missing key, so a missing key and a stored null look
        // the same to callers.
        mDataMap.TryGetValue(key, out value);
        return value;
    }

    public override void set(string key, object value)
    {
        mDataMap[key] = value;
    }

    public override bool remove(string key)
    {
        return mDataMap.Remove(key);
    }

    public override int Count()
    {
        return mDataMap.Count;
    }

    public override void clear()
    {
        mDataMap.Clear();
    }

    public override bool serialize(ref DataBuffer data)
    {
        // The count goes first so that restore knows how many key and value pairs to read.
        data.write(mDataMap.Count);
        foreach (KeyValuePair<string, object> kv in mDataMap)
        {
            data.writeString(kv.Key);
            // Returns false at the first value that _WriteValue refuses.
            if (!_WriteValue(data, kv.Value))
                return false;
        }
        return true;
    }

    public override bool restore(ref DataBuffer data)
    {
        int count;
        if (!data.read(out count))
            return false;
        for (int i = 0; i < count; ++i)
        {
            string key;
            object value;
            if (!data.readString(out key) || !_ReadValue(data, out value))
                return false;
            // Restored entries are merged into the existing map: a key that is already present is
            // overwritten, and the other keys are kept.
            mDataMap[key] = value;
        }
        return true;
    }

    public override string dump()
    {
        StringBuilder str = new StringBuilder();
        foreach (KeyValuePair<string, object> kv in mDataMap)
        {
            // Each entry becomes " key=value", so a non-empty result starts with a space.
            str.Append(" ").Append(kv.Key).Append("=").Append(_DumpValue(kv.Value));
        }
        return str.ToString();
    }
}
