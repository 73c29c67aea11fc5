/*
 * Keeps named byte buffers in memory, filled either by reading a pack (load) or by copying buffers
 * in (append). Serialize writes them back out as a count followed by each name and data block.
 */
using System.Collections.Generic;

/// <summary>
/// 资源包: 多个按名字存放的数据文件打成一个包
/// 格式: 文件数, 每个文件 名字 数据块
/// </summary>
public class ResourcesPack
{
    protected Dictionary<string, DataBuffer> mResourceMap = new Dictionary<string, DataBuffer>();

    public bool load(string packName, DataBuffer packData)
    {
        mResourceMap.Clear();
        // Reading restarts at byte 0 and the map is cleared first, so a failed load leaves only
        // the entries read before the failure.
        packData.seek(0);
        int count;
        if (!packData.read(out count))
            return false;
        for (int i = 0; i < count; ++i)
        {
            string fileName;
            DataBuffer data = null;
            if (!packData.readString(out fileName) || packData.readData(ref data) < 0)
                return false;
            mResourceMap[fileName] = data;
        }
        return true;
    }

    /// <summary>
    /// 取包里的一个文件, 没有返回 null
    /// </summary>
    public DataBuffer loadResource(string fileName)
    {
        DataBuffer data;
        // The same buffer object is returned on each call, rewound to 0, so callers share its read
        // position.
        if (mResourceMap.TryGetValue(fileName, out data))
            data.seek(0);
        return data;
    }

    public void append(string fileName, DataBuffer data)
    {
        DataBuffer copy = new DataBuffer(data.tell());
        copy.write(data.mData, data.tell());
        mResourceMap[fileName] = copy;
    }

    public bool serialize(ref DataBuffer packData)
    {
        packData.write(mResourceMap.Count);
        foreach (KeyValuePair<string, DataBuffer> kv in mResourceMap)
        {
            packData.writeString(kv.Key);
            packData.write(kv.Value.mData.Length);
            packData.write(kv.Value.mData, kv.Value.mData.Length);
        }
        return true;
    }
}
