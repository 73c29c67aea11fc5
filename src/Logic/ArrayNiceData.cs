using System.Collections.Generic;
using System.Text;

/// <summary>
/// 按序号存放数据的 NiceData, 名字是序号的文字
/// 序列格式: 个数, 每项 类型 值
/// </summary>
public class ArrayNiceData : tNiceData
{
    protected List<object> mDataList = new List<object>();

    public override object getObject(int index)
    {
        return index >= 0 && index < mDataList.Count ? mDataList[index] : null;
    }

    public override void set(int index, object value)
    {
        while (mDataList.Count <= index)
            mDataList.Add(null);
        mDataList[index] = value;
    }

    /// <summary>
    /// 名字是序号的文字, 不是序号的名字没有值
    /// </summary>
    public override object getObject(string key)
    {
        int index;
        return int.TryParse(key, out index) ? getObject(index) : null;
    }

    public override void set(string key, object value)
    {
        int index;
        if (int.TryParse(key, out index))
            set(index, value);
        else
            Logic.EventCenter.Log(LOG_LEVEL.ERROR, "ArrayNiceData key is not index > " + key);
    }

    public override bool remove(string key)
    {
        int index;
        if (!int.TryParse(key, out index) || getObject(index) == null)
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
    }

    public override bool serialize(ref DataBuffer data)
    {
        data.write(mDataList.Count);
        for (int i = 0; i < mDataList.Count; ++i)
        {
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
            object value;
            if (!_ReadValue(data, out value))
                return false;
            set(i, value);
        }
        return true;
    }

    public override string dump()
    {
        StringBuilder str = new StringBuilder();
        for (int i = 0; i < mDataList.Count; ++i)
        {
            str.Append(" ").Append(i).Append("=").Append(_DumpValue(mDataList[i]));
        }
        return str.ToString();
    }
}
