/*
 * Wraps one untyped value and converts it on request. Numeric reads go through Long or Double, and
 * null reads as 0, false or an empty string. Strings are parsed with the invariant culture, and
 * the implicit operators let a Data be used directly as int, string, bool and other primitives.
 */
using System;
using System.Globalization;

/// <summary>
/// 一个数据值: 表格字段或事件数据的值, 按调用者要的类型取出
/// 没有值时数值为0, 字符串为空串
/// </summary>
public class Data
{
    static public readonly Data NULL = new Data();

    public object mObj;

    public Data()
    {
    }

    public Data(object obj)
    {
        mObj = obj;
    }

    public bool Empty()
    {
        return mObj == null;
    }

    public int Int()
    {
        // Values outside the int range wrap instead of throwing: 4294967297 becomes 1.
        return unchecked((int)Long());
    }

    public long Long()
    {
        if (mObj == null)
            return 0;
        if (mObj is ulong)
            return unchecked((long)(ulong)mObj);
        // Floating values are truncated toward zero, so 2.9 gives 2 and -2.9 gives -2.
        if (mObj is float || mObj is double)
            return (long)Convert.ToDouble(mObj);
        string str = mObj as string;
        if (str != null)
        {
            long v;
            if (long.TryParse(str.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                return v;
            // Text that is not an integer falls back to Double, so "3.7" gives 3 and text that is
            // not a number gives 0.
            return (long)Double();
        }
        IConvertible c = mObj as IConvertible;
        // Other convertible values, such as bool, go through ToInt64; objects that are not
        // convertible give 0.
        return c != null ? c.ToInt64(CultureInfo.InvariantCulture) : 0;
    }

    public double Double()
    {
        if (mObj == null)
            return 0;
        string str = mObj as string;
        if (str != null)
        {
            double v;
            if (double.TryParse(str.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                return v;
            return 0;
        }
        IConvertible c = mObj as IConvertible;
        return c != null ? c.ToDouble(CultureInfo.InvariantCulture) : 0;
    }

    public float Float()
    {
        return (float)Double();
    }

    public bool Bool()
    {
        if (mObj is bool)
            return (bool)mObj;
        string str = mObj as string;
        // The text "true" in any letter case is true. Other text goes through Long, so "1" is true
        // while "false" or "abc" is false.
        if (str != null && (str.Trim().Equals("true", StringComparison.OrdinalIgnoreCase)))
            return true;
        return Long() != 0;
    }

    public string String()
    {
        if (mObj == null)
            return string.Empty;
        return Convert.ToString(mObj, CultureInfo.InvariantCulture);
    }

    public string str
    {
        get { return String(); }
    }

    public override string ToString()
    {
        return String();
    }

    static public implicit operator int(Data d) { return d.Int(); }
    /// <summary>
    /// The narrowing operators keep the low bits of Long, so 300 read as a byte gives 44.
    /// </summary>
    static public implicit operator uint(Data d) { return unchecked((uint)d.Long()); }
    static public implicit operator short(Data d) { return unchecked((short)d.Long()); }
    static public implicit operator byte(Data d) { return unchecked((byte)d.Long()); }
    static public implicit operator long(Data d) { return d.Long(); }
    static public implicit operator ulong(Data d) { return unchecked((ulong)d.Long()); }
    static public implicit operator float(Data d) { return d.Float(); }
    static public implicit operator bool(Data d) { return d.Bool(); }
    static public implicit operator string(Data d) { return d.String(); }

    static public implicit operator Data(int v) { return new Data(v); }
    static public implicit operator Data(string v) { return new Data(v); }
}
