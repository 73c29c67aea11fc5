/*
 * Reads and writes little-endian values at one shared position in a byte array. Writes grow the
 * array when needed. Reads check bounds first, and on failure they return false and a default
 * value without moving. Strings, int arrays and data blocks carry a 4-byte int count first.
 * writeValue and readValue map a FIELD_TYPE onto these calls and hand this same buffer to nested
 * NiceData and NiceTable values to serialize into or restore from.
 */
using System;
using System.Buffers.Binary;
using System.Text;
using DataTable;

/// <summary>
/// 二进制数据缓存: 按当前位置顺序读写 (小端), 写满时自动扩大
/// 字符串和数据块前面是它的字节数
/// </summary>
public class DataBuffer
{
    /// <summary>
    /// Capacity can exceed what was written: size returns the array length, while tell after
    /// writing gives the written length.
    /// </summary>
    public byte[] mData;
    protected int mPos = 0;

    public DataBuffer()
        : this(256)
    {
    }

    public DataBuffer(int size)
    {
        mData = new byte[size];
    }

    public DataBuffer(byte[] data)
    {
        // Wraps the given array without copying it; reading starts at 0.
        mData = data;
    }

    public int tell()
    {
        return mPos;
    }

    public int size()
    {
        return mData.Length;
    }

    public bool seek(int pos)
    {
        // pos may equal the length, which is the end of the data.
        if (pos < 0 || pos > mData.Length)
            return false;
        mPos = pos;
        return true;
    }

    public void Clear()
    {
        // Only the position is reset; the old bytes stay until they are overwritten.
        mPos = 0;
    }

    Span<byte> _Write(int count)
    {
        // Grows to at least double the length plus 16. At position 250 of 256 bytes, writing 8
        // needs 258, so the array becomes max(258, 528) = 528.
        if (mPos + count > mData.Length)
        {
            byte[] newData = new byte[Math.Max(mPos + count, mData.Length * 2 + 16)];
            // Only the bytes before the position are copied, so after a seek backwards anything
            // past it is lost on growth.
            Array.Copy(mData, newData, mPos);
            mData = newData;
        }
        Span<byte> span = new Span<byte>(mData, mPos, count);
        // The position moves before the caller fills the returned span.
        mPos += count;
        return span;
    }

    bool _Read(int count, out ReadOnlySpan<byte> span)
    {
        // A negative or too long count fails and leaves the position as it was.
        if (count < 0 || mPos + count > mData.Length)
        {
            span = ReadOnlySpan<byte>.Empty;
            return false;
        }
        span = new ReadOnlySpan<byte>(mData, mPos, count);
        mPos += count;
        return true;
    }

    public void write(bool value) { _Write(1)[0] = (byte)(value ? 1 : 0); }
    public void write(byte value) { _Write(1)[0] = value; }
    public void write(short value) { BinaryPrimitives.WriteInt16LittleEndian(_Write(2), value); }
    public void write(int value) { BinaryPrimitives.WriteInt32LittleEndian(_Write(4), value); }
    public void write(uint value) { BinaryPrimitives.WriteUInt32LittleEndian(_Write(4), value); }
    public void write(long value) { BinaryPrimitives.WriteInt64LittleEndian(_Write(8), value); }
    public void write(ulong value) { BinaryPrimitives.WriteUInt64LittleEndian(_Write(8), value); }
    public void write(float value) { BinaryPrimitives.WriteSingleLittleEndian(_Write(4), value); }
    public void write(double value) { BinaryPrimitives.WriteDoubleLittleEndian(_Write(8), value); }

    public void write(byte[] data, int count)
    {
        write(data, 0, count);
    }

    public void write(byte[] data, int beginPos, int count)
    {
        // The span constructor throws ArgumentOutOfRangeException when beginPos and count fall
        // outside data.
        new ReadOnlySpan<byte>(data, beginPos, count).CopyTo(_Write(count));
    }

    public void writeString(string value)
    {
        // A null string is written as empty. The count is in UTF-8 bytes, so abc takes 4 + 3 = 7
        // bytes.
        byte[] bytes = Encoding.UTF8.GetBytes(value == null ? string.Empty : value);
        write(bytes.Length);
        write(bytes, bytes.Length);
    }

    public void writeIntArray(ref int[] value)
    {
        // value must not be null; each element takes 4 bytes after the count.
        write(value.Length);
        for (int i = 0; i < value.Length; ++i)
            write(value[i]);
    }

    delegate T ReadFunc<T>(ReadOnlySpan<byte> span);

    /// <summary>
    /// Shared by all fixed-size reads: the converter runs only when enough bytes remain.
    /// </summary>
    bool _Read<T>(int count, ReadFunc<T> func, out T value)
    {
        ReadOnlySpan<byte> s;
        bool ok = _Read(count, out s);
        value = ok ? func(s) : default(T);
        return ok;
    }

    /// <summary>
    /// Any nonzero byte reads as true, matching write(bool), which stores 1 or 0.
    /// </summary>
    public bool read(out bool value) { return _Read(1, s => s[0] != 0, out value); }
    public bool read(out byte value) { return _Read(1, s => s[0], out value); }
    public bool read(out short value) { return _Read(2, BinaryPrimitives.ReadInt16LittleEndian, out value); }
    public bool read(out ushort value) { return _Read(2, BinaryPrimitives.ReadUInt16LittleEndian, out value); }
    public bool read(out int value) { return _Read(4, BinaryPrimitives.ReadInt32LittleEndian, out value); }
    public bool read(out uint value) { return _Read(4, BinaryPrimitives.ReadUInt32LittleEndian, out value); }
    public bool read(out long value) { return _Read(8, BinaryPrimitives.ReadInt64LittleEndian, out value); }
    public bool read(out ulong value) { return _Read(8, BinaryPrimitives.ReadUInt64LittleEndian, out value); }
    public bool read(out float value) { return _Read(4, BinaryPrimitives.ReadSingleLittleEndian, out value); }
    public bool read(out double value) { return _Read(8, BinaryPrimitives.ReadDoubleLittleEndian, out value); }

    public bool readString(out string value)
    {
        int count;
        ReadOnlySpan<byte> s;
        // If the count is read but its bytes are not all there, the 4 count bytes stay consumed.
        if (!read(out count) || !_Read(count, out s))
        {
            value = string.Empty;
            return false;
        }
        value = Encoding.UTF8.GetString(s);
        return true;
    }

    public bool readIntArray(out int[] value)
    {
        int count;
        // The whole array must fit before anything is allocated, so the reads in the loop cannot
        // fail: a count of 3 needs 12 more bytes.
        if (!read(out count) || count < 0 || mPos + count * 4 > mData.Length)
        {
            value = null;
            return false;
        }
        value = new int[count];
        for (int i = 0; i < count; ++i)
            read(out value[i]);
        return true;
    }

    /// <summary>
    /// 读出一个数据块到 destData (从头写入), 返回块的字节数, 失败返回 -1
    /// </summary>
    public int readData(ref DataBuffer destData)
    {
        int count;
        ReadOnlySpan<byte> s;
        if (!read(out count) || !_Read(count, out s))
            return -1;
        if (destData == null)
            destData = new DataBuffer(count);
        destData.seek(0);
        s.CopyTo(destData._Write(count));
        return count;
    }

    /// <summary>
    /// 按字段类型写一个值 (表格记录和 NiceData 用)
    /// </summary>
    public bool writeValue(FIELD_TYPE type, object value)
    {
        // Conversion of value to each field type is done by Data.
        Data d = new Data(value);
        switch (type)
        {
            case FIELD_TYPE.FIELD_NULL: break;
            case FIELD_TYPE.FIELD_BOOL: write(d.Bool()); break;
            case FIELD_TYPE.FIELD_BYTE: write((byte)d); break;
            case FIELD_TYPE.FIELD_SHORT: write((short)d); break;
            case FIELD_TYPE.FIELD_INT: write(d.Int()); break;
            case FIELD_TYPE.FIELD_UINT: write((uint)d); break;
            case FIELD_TYPE.FIELD_INT64: write(d.Long()); break;
            case FIELD_TYPE.FIELD_UINT64: write((ulong)d); break;
            case FIELD_TYPE.FIELD_FLOAT: write(d.Float()); break;
            case FIELD_TYPE.FIELD_DOUBLE: write(d.Double()); break;
            case FIELD_TYPE.FIELD_STRING: writeString(d.String()); break;
            case FIELD_TYPE.FIELD_INT_ARRAY:
                {
                    int[] array = value as int[];
                    if (array == null)
                        array = new int[0];
                    writeIntArray(ref array);
                    break;
                }
            case FIELD_TYPE.FIELD_DATA:
                {
                    DataBuffer data = value as DataBuffer;
                    if (data == null)
                        data = new DataBuffer(0);
                    // The whole backing array is written, not just the part up to its position, so
                    // unused capacity goes out too.
                    write(data.mData.Length);
                    write(data.mData, data.mData.Length);
                    break;
                }
            case FIELD_TYPE.FIELD_NICEDATA:
            case FIELD_TYPE.FIELD_ARRAYDATA:
                {
                    tNiceData nice = value as tNiceData;
                    // A null nested value is written as an empty object of the matching kind.
                    if (nice == null)
                        nice = type == FIELD_TYPE.FIELD_NICEDATA ? (tNiceData)new NiceData() : new ArrayNiceData();
                    // Copied to a local because serialize takes the buffer by ref.
                    DataBuffer self = this;
                    return nice.serialize(ref self);
                }
            case FIELD_TYPE.FIELD_TABLE:
                {
                    NiceTable table = value as NiceTable;
                    if (table == null)
                        table = new NiceTable();
                    DataBuffer self = this;
                    return table.serialize(ref self);
                }
            default:
                // FIELD_NULL writes nothing and succeeds; an unknown type writes nothing and
                // fails.
                return false;
        }
        return true;
    }

    public bool readValue(FIELD_TYPE type, out object value)
    {
        value = null;
        switch (type)
        {
            case FIELD_TYPE.FIELD_NULL: return true;
            case FIELD_TYPE.FIELD_BOOL: { bool v; bool ok = read(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_BYTE: { byte v; bool ok = read(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_SHORT: { short v; bool ok = read(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_INT: { int v; bool ok = read(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_UINT: { uint v; bool ok = read(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_INT64: { long v; bool ok = read(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_UINT64: { ulong v; bool ok = read(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_FLOAT: { float v; bool ok = read(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_DOUBLE: { double v; bool ok = read(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_STRING: { string v; bool ok = readString(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_INT_ARRAY: { int[] v; bool ok = readIntArray(out v); value = v; return ok; }
            case FIELD_TYPE.FIELD_DATA:
                {
                    DataBuffer data = null;
                    if (readData(ref data) < 0)
                        return false;
                    // Rewound so the returned block is read from its start.
                    data.seek(0);
                    value = data;
                    return true;
                }
            case FIELD_TYPE.FIELD_NICEDATA:
            case FIELD_TYPE.FIELD_ARRAYDATA:
                {
                    tNiceData nice = type == FIELD_TYPE.FIELD_NICEDATA ? (tNiceData)new NiceData() : new ArrayNiceData();
                    DataBuffer self = this;
                    // value is set before restore, so a failed restore still hands back the partly
                    // filled object.
                    value = nice;
                    return nice.restore(ref self);
                }
            case FIELD_TYPE.FIELD_TABLE:
                {
                    NiceTable table = new NiceTable();
                    DataBuffer self = this;
                    value = table;
                    return table.restore(ref self);
                }
        }
        // An unknown type yields false and null.
        return false;
    }
}
