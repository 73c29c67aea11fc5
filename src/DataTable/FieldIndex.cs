/*
 * Keeps a table's fields both in column order and by name, and writes and reads them as a count
 * followed by each field's name and type byte. SetField either appends at the next column or
 * replaces an existing column, and it keeps the name map in step with the list.
 */
using System.Collections.Generic;

namespace DataTable
{
    /// <summary>
    /// 表格的字段表, 按列排列, 可以按名字查列
    /// 序列格式: 字段数, 每个字段 名字 类型
    /// </summary>
    public class FieldIndex
    {
        protected List<tField> mFieldList = new List<tField>();
        protected Dictionary<string, tField> mFieldMap = new Dictionary<string, tField>();

        public int Count()
        {
            return mFieldList.Count;
        }

        public tField GetField(int col)
        {
            return col >= 0 && col < mFieldList.Count ? mFieldList[col] : null;
        }

        public tField GetField(string name)
        {
            tField field;
            mFieldMap.TryGetValue(name, out field);
            return field;
        }

        /// <summary>
        /// Only col from 0 to Count is accepted. Col equal to Count appends, and a lower col
        /// replaces that column and drops the old name from the map. If another column already uses
        /// the name, the map then points only to the new field.
        /// </summary>
        public bool SetField(string name, FIELD_TYPE type, int col)
        {
            if (col < 0 || col > mFieldList.Count)
                return false;
            tField field = new tField(name, type, col);
            if (col == mFieldList.Count)
                mFieldList.Add(field);
            else
            {
                mFieldMap.Remove(mFieldList[col].mName);
                mFieldList[col] = field;
            }
            mFieldMap[name] = field;
            return true;
        }

        public void Clear()
        {
            mFieldList.Clear();
            mFieldMap.Clear();
        }

        public bool Serialize(ref DataBuffer data)
        {
            data.write(mFieldList.Count);
            foreach (tField field in mFieldList)
            {
                data.writeString(field.mName);
                data.write((byte)field.mType);
            }
            return true;
        }

        public bool Restore(ref DataBuffer data)
        {
            int count;
            if (!data.read(out count))
                return false;
            // Fields are cleared only after the count is read. A failed count read therefore keeps
            // the old fields, while a failure inside the loop keeps the fields read so far.
            Clear();
            for (int i = 0; i < count; ++i)
            {
                string name;
                byte type;
                if (!data.readString(out name) || !data.read(out type))
                    return false;
                SetField(name, (FIELD_TYPE)type, i);
            }
            return true;
        }
    }
}
