/*
 * Stores values in a list addressed by position, with an optional name for each slot. A key that
 * parses as an int is a position; any other key is looked up among the slot names. For set, an
 * unknown name is appended as a new named slot. mDataList and mNameList always grow and clear
 * together, so they have the same length.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 按序号存放数据的 NiceData, 名字是序号的文字; 按名字放的数据依次排在后面, 按名字和序号都能取
/// (服务器的事件按枚举的次序放, 客户端按名字取: SC_CreateActive, SC_DamageHp)
/// 序列格式: 个数, 每项 名字(按序号放的为空串) 类型 值
/// </summary>
public class ArrayNiceData : tNiceData
{
    protected List<object> mDataList = new List<object>();
    protected List<string> mNameList = new List<string>();

    public override object getObject(int index)
    {
        return index >= 0 && index < mDataList.Count ? mDataList[index] : null;
    }

    public override void set(int index, object value)
    {
        // Setting past the end pads both lists with nulls, so set(3, x) on an empty list gives
        // four slots with only the last one filled.
        while (mDataList.Count <= index)
        {
            mDataList.Add(null);
            mNameList.Add(null);
        }
        mDataList[index] = value;
    }

    /// <summary>
    /// 名字是序号的文字, 或按名字放进来的名字
    /// </summary>
    public override object getObject(string key)
    {
        return getObject(_IndexOf(key));
    }

    public override void set(string key, object value)
    {
        int index = _IndexOf(key);
        if (index < 0)
        {
            index = mDataList.Count;
            mDataList.Add(null);
            mNameList.Add(key);
        }
        set(index, value);
    }

    int _IndexOf(string key)
    {
        int index;
        // Numeric text always counts as a position, so a slot named "2" cannot be reached by that
        // name. An unknown name gives -1, for which getObject returns null.
        return int.TryParse(key, out index) ? index : mNameList.IndexOf(key);
    }

    public override bool remove(string key)
    {
        int index = _IndexOf(key);
        // Removing only nulls the value; the slot and its name stay, so Count does not change.
        if (getObject(index) == null)
            return false;
        mDataList[index] = null;
        return true;
    }

    public override int Count()
    {
        return mDataList.Count;
    }

    public override void clear()
    {
        mDataList.Clear();
        mNameList.Clear();
    }

    public override bool serialize(ref DataBuffer data)
    {
        data.write(mDataList.Count);
        for (int i = 0; i < mDataList.Count; ++i)
        {
            data.writeString(mNameList[i] ?? string.Empty);
            if (!_WriteValue(data, mDataList[i]))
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
            string name;
            object value;
            if (!data.readString(out name) || !_ReadValue(data, out value))
                return false;
            set(i, value);
            // Restore writes slots 0 to count-1 without clearing first, so any later slots keep
            // their earlier values. An empty name in the data means an unnamed slot.
            mNameList[i] = name == string.Empty ? null : name;
        }
        return true;
    }

    public override string dump()
    {
        StringBuilder str = new StringBuilder();
        for (int i = 0; i < mDataList.Count; ++i)
        {
            str.Append(" ").Append(mNameList[i] ?? i.ToString()).Append("=").Append(_DumpValue(mDataList[i]));
        }
        return str.ToString();
    }
}
