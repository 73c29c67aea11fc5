/*
 * Base class for keyed event data. Subclasses supply the storage, serialization and dump for
 * string keys, and everything else is built on getObject and set. Integer indexes become string
 * keys, the typed getters wrap the raw object in a Data and convert it, and a null value counts as
 * missing. The static helpers write a value as a FIELD_TYPE tag byte followed by the value and
 * read it back the same way; NiceData uses them for each entry, and _DumpValue renders nested
 * data, tables and int arrays readably.
 */
using System;
using System.Text;
using DataTable;

/// <summary>
/// 事件数据的基类: 按名字或序号存取任意值, 可以序列到 DataBuffer 发送
/// </summary>
public abstract class tNiceData
{
    public abstract object getObject(string key);
    public abstract void set(string key, object value);
    public abstract bool remove(string key);
    public abstract int Count();
    public abstract void clear();
    public abstract bool serialize(ref DataBuffer data);
    public abstract bool restore(ref DataBuffer data);
    public abstract string dump();

    /// <summary>
    /// Index 3 and key "3" name the same entry, because the index is turned into its decimal
    /// string.
    /// </summary>
    public virtual object getObject(int index)
    {
        return getObject(index.ToString());
    }

    public virtual void set(int index, object value)
    {
        set(index.ToString(), value);
    }

    public Data this[string key]
    {
        get { return get(key); }
        // Storing through the indexer keeps only the wrapped object. A null Data therefore stores
        // null, which reads based on getObject then treat as missing.
        set { set(key, value == null ? null : value.mObj); }
    }

    public Data this[int index]
    {
        get { return get(index); }
        set { set(index, value == null ? null : value.mObj); }
    }

    public Data get(string key)
    {
        object obj = getObject(key);
        // A missing key and a stored null both give Data.NULL rather than null, so conversions can
        // be chained directly on the result.
        return obj == null ? Data.NULL : new Data(obj);
    }

    public Data get(int index)
    {
        object obj = getObject(index);
        return obj == null ? Data.NULL : new Data(obj);
    }

    public Data getData(int index)
    {
        return get(index);
    }

    /// <summary>
    /// Returns false both when the key is absent and when its value is null.
    /// </summary>
    public bool getData(string key, out object value)
    {
        value = getObject(key);
        return value != null;
    }

    public bool Contains(string key)
    {
        return getObject(key) != null;
    }

    public bool Contains(int index)
    {
        return getObject(index) != null;
    }

    public int getInt(string key)
    {
        return get(key).Int();
    }

    public string getString(string key)
    {
        return get(key).String();
    }

    public bool getBool(string key)
    {
        return get(key).Bool();
    }

    public bool get(string key, out int value)
    {
        Data d = get(key);
        value = d.Int();
        // The out value is always assigned from the Data conversion, even for a missing entry;
        // only the return value tells whether the entry existed.
        return !d.Empty();
    }

    public bool get(string key, out bool value)
    {
        Data d = get(key);
        value = d.Bool();
        return !d.Empty();
    }

    public bool get(string key, out string value)
    {
        Data d = get(key);
        value = d.String();
        return !d.Empty();
    }

    public bool get(string key, out ulong value)
    {
        Data d = get(key);
        // Relies on an implicit conversion from Data to ulong.
        value = d;
        return !d.Empty();
    }

    public bool GetIntArray(string key, out int[] value)
    {
        value = getObject(key) as int[];
        return value != null;
    }

    /// <summary>
    /// 记录全部数据到日志
    /// </summary>
    public void dump(string info)
    {
        Logic.EventCenter.Log(LOG_LEVEL.GENERAL, info + " >" + dump());
    }

    public NiceData getNice(string key)
    {
        return getObject(key) as NiceData;
    }

    public NiceTable getTable(string key)
    {
        return getObject(key) as NiceTable;
    }

    /// <summary>
    /// 值在序列数据里的类型, 不能序列的返回 FIELD_NULL
    /// </summary>
    static public FIELD_TYPE GetValueType(object value)
    {
        // Enums are tested first because Type.GetTypeCode reports an enum by its underlying type;
        // this way every enum is written as FIELD_INT.
        if (value is Enum)
            return FIELD_TYPE.FIELD_INT;
        // value must not be null here, because GetType is called on it; _WriteValue checks for
        // null before it calls this.
        switch (Type.GetTypeCode(value.GetType()))
        {
            case TypeCode.Boolean: return FIELD_TYPE.FIELD_BOOL;
            case TypeCode.Byte: return FIELD_TYPE.FIELD_BYTE;
            // Small types are widened to a tag whose range holds them: sbyte becomes FIELD_SHORT,
            // and ushort and char become FIELD_INT.
            case TypeCode.SByte: return FIELD_TYPE.FIELD_SHORT;
            case TypeCode.Int16: return FIELD_TYPE.FIELD_SHORT;
            case TypeCode.UInt16: return FIELD_TYPE.FIELD_INT;
            case TypeCode.Char: return FIELD_TYPE.FIELD_INT;
            case TypeCode.Int32: return FIELD_TYPE.FIELD_INT;
            case TypeCode.UInt32: return FIELD_TYPE.FIELD_UINT;
            case TypeCode.Int64: return FIELD_TYPE.FIELD_INT64;
            case TypeCode.UInt64: return FIELD_TYPE.FIELD_UINT64;
            case TypeCode.Single: return FIELD_TYPE.FIELD_FLOAT;
            case TypeCode.Double: return FIELD_TYPE.FIELD_DOUBLE;
            case TypeCode.String: return FIELD_TYPE.FIELD_STRING;
        }
        // Values whose TypeCode is Object fall through the switch to these checks, and anything
        // left over gets FIELD_NULL, meaning it cannot be serialized.
        if (value is int[])
            return FIELD_TYPE.FIELD_INT_ARRAY;
        if (value is DataBuffer)
            return FIELD_TYPE.FIELD_DATA;
        if (value is ArrayNiceData)
            return FIELD_TYPE.FIELD_ARRAYDATA;
        if (value is NiceData)
            return FIELD_TYPE.FIELD_NICEDATA;
        if (value is NiceTable)
            return FIELD_TYPE.FIELD_TABLE;
        return FIELD_TYPE.FIELD_NULL;
    }

    /// <summary>
    /// 写一个带类型的值, 不能序列的值返回 false
    /// </summary>
    static protected bool _WriteValue(DataBuffer data, object value)
    {
        // A null value is allowed and is written as the FIELD_NULL tag; a non-null value that maps
        // to FIELD_NULL is refused.
        FIELD_TYPE type = value == null ? FIELD_TYPE.FIELD_NULL : GetValueType(value);
        // The refusal is logged with the type name, and it happens before any byte is written for
        // this value.
        if (value != null && type == FIELD_TYPE.FIELD_NULL)
        {
            Logic.EventCenter.Log(LOG_LEVEL.ERROR, "NiceData can not serialize value type >" + value.GetType().Name);
            return false;
        }
        // The tag byte must come first, because _ReadValue reads it to decide how to read the
        // value.
        data.write((byte)type);
        return data.writeValue(type, value);
    }

    static protected bool _ReadValue(DataBuffer data, out object value)
    {
        byte type;
        value = null;
        // The short-circuit skips readValue when the tag cannot be read, and value then stays
        // null.
        return data.read(out type) && data.readValue((FIELD_TYPE)type, out value);
    }

    static protected string _DumpValue(object value)
    {
        // Nested data is dumped recursively in braces, so a NiceData that holds another one shows
        // as k={ a=... }.
        tNiceData nice = value as tNiceData;
        if (nice != null)
            return "{" + nice.dump() + "}";
        NiceTable table = value as NiceTable;
        if (table != null)
            return "[table " + table.GetRecordCount().ToString() + " records]";
        // Int arrays are joined with commas, so new int[]{1,2} gives [1,2].
        int[] array = value as int[];
        if (array != null)
            return "[" + string.Join(",", array) + "]";
        return new Data(value).String();
    }
}
