/*
 * Holds one record as one value per table column, in the column order of its table's fields. Names
 * resolve to columns through the table's field list. An unknown name, a column out of range or an
 * unset cell reads as null from getObject and as Data.NULL from get. set converts each value to
 * its field's type with NiceTable.ToFieldValue before storing it.
 */
using System;

namespace DataTable
{
    /// <summary>
    /// 表格的一条记录, 按字段名或列取值; 没有的字段取出 Data.NULL
    /// </summary>
    public class DataRecord
    {
        protected NiceTable mTable;
        protected object[] mDataList;

        public DataRecord(NiceTable table)
        {
            mTable = table;
            // Sized by the field count at creation; set grows the array if fields were added
            // since.
            mDataList = new object[table.GetField().Count()];
        }

        public Data this[string fieldName]
        {
            get { return get(fieldName); }
        }

        public Data this[int col]
        {
            get { return get(col); }
        }

        public object getObject(int col)
        {
            return col >= 0 && col < mDataList.Length ? mDataList[col] : null;
        }

        public object getObject(string fieldName)
        {
            tField field = mTable.GetField().GetField(fieldName);
            return field == null ? null : getObject(field.mCol);
        }

        public Data get(int col)
        {
            object obj = getObject(col);
            return obj == null ? Data.NULL : new Data(obj);
        }

        public Data get(string fieldName)
        {
            object obj = getObject(fieldName);
            return obj == null ? Data.NULL : new Data(obj);
        }

        public Data getData(string fieldName)
        {
            return get(fieldName);
        }

        public int getIndex()
        {
            // The index is column 0 read as an int.
            return get(0).Int();
        }

        public int getInt(string fieldName)
        {
            return get(fieldName).Int();
        }

        public int GetInt(string fieldName)
        {
            return getInt(fieldName);
        }

        public string getString(string fieldName)
        {
            return get(fieldName).String();
        }

        public string GetString(string fieldName)
        {
            return getString(fieldName);
        }

        public NiceData getNice(string fieldName)
        {
            // Null when the cell holds anything other than NiceData.
            return getObject(fieldName) as NiceData;
        }

        /// <summary>
        /// 按字段类型存入值, 没有这个字段返回 false
        /// </summary>
        public bool set(int col, object value)
        {
            tField field = mTable.GetField().GetField(col);
            if (field == null)
                return false;
            // A record made when the table had 3 fields grows to 5 first when column 4 is set
            // after the table has 5 fields.
            if (col >= mDataList.Length)
                Array.Resize(ref mDataList, mTable.GetField().Count());
            mDataList[col] = NiceTable.ToFieldValue(field.mType, value);
            return true;
        }

        public bool set(string fieldName, object value)
        {
            tField field = mTable.GetField().GetField(fieldName);
            // Fails for an unknown name without storing anything.
            return field != null && set(field.mCol, value);
        }
    }
}
