/*
 * Holds one data table: a field list plus records keyed by an int taken from the first column.
 * When column 0 is a string field, each distinct string gets a sequential int key in mStringIndex,
 * and all lookups go through that map. Otherwise the first column's value is the key itself.
 * Records come from binary data (serialize/restore, SaveBinary/LoadBinary) or from tab-separated
 * text (LoadTable/LoadTableFromText). Both paths build records through _CreateRecord, so the field
 * list must be set before records are created.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DataTable
{
    /// <summary>
    /// 数据表格: 字段表和按第一列索引的记录, 第一列是字符串时按字符串索引
    /// 二进制格式: mTableIndex, 字段表, 记录数, 每条记录按字段顺序的值
    /// 文本格式: 第一行字段名, 第二行字段类型, 以后每行一条记录, 以 Tab 分隔
    /// </summary>
    public class NiceTable
    {
        public string mTableIndex = string.Empty;

        protected FieldIndex mField = new FieldIndex();
        protected DataRecordSet mRecordMap = new DataRecordSet();
        /// <summary>
        /// Maps each string key of a string-indexed table to its int key in mRecordMap; it is
        /// unused when column 0 is not a string.
        /// </summary>
        protected Dictionary<string, int> mStringIndex = new Dictionary<string, int>();

        public FieldIndex GetField()
        {
            return mField;
        }

        public bool SetField(string fieldName, FIELD_TYPE type, int col)
        {
            return mField.SetField(fieldName, type, col);
        }

        bool _IsStringIndex()
        {
            tField indexField = mField.GetField(0);
            return indexField != null && indexField.mType == FIELD_TYPE.FIELD_STRING;
        }

        /// <summary>
        /// For a string index, int 5 is treated as the record "5". Creating with an index that
        /// already exists replaces the stored record with a new empty one.
        /// </summary>
        public DataRecord CreateRecord(int index)
        {
            if (_IsStringIndex())
                return CreateRecord(index.ToString());
            DataRecord record = new DataRecord(this);
            record.set(0, index);
            mRecordMap[index] = record;
            return record;
        }

        public DataRecord CreateRecord(string index)
        {
            // A non-string index turns the string into a key through Data.Int. So "12" becomes key
            // 12, "1.9" becomes 1, and text that is not a number becomes 0.
            if (!_IsStringIndex())
                return CreateRecord(new Data(index).Int());
            int key;
            if (!mStringIndex.TryGetValue(index, out key))
            {
                // New string keys take the current record count, so keys run 0, 1, 2 in creation
                // order: with "a" and "b" present, "c" gets key 2.
                key = mRecordMap.Count;
                mStringIndex.Add(index, key);
            }
            DataRecord record = new DataRecord(this);
            record.set(0, index);
            mRecordMap[key] = record;
            return record;
        }

        public DataRecord GetRecord(int index)
        {
            if (_IsStringIndex())
                return GetRecord(index.ToString());
            DataRecord record;
            mRecordMap.TryGetValue(index, out record);
            return record;
        }

        public DataRecord GetRecord(string index)
        {
            int key;
            // A non-string table only answers strings that parse as int; any other string gives
            // null.
            if (!_IsStringIndex())
                return int.TryParse(index, out key) ? GetRecord(key) : null;
            DataRecord record = null;
            if (mStringIndex.TryGetValue(index, out key))
                mRecordMap.TryGetValue(key, out record);
            return record;
        }

        public Data GetData(int index, string fieldName)
        {
            DataRecord record = GetRecord(index);
            return record == null ? Data.NULL : record.get(fieldName);
        }

        public Data GetData(string index, string fieldName)
        {
            DataRecord record = GetRecord(index);
            return record == null ? Data.NULL : record.get(fieldName);
        }

        public DataRecordSet GetAllRecord()
        {
            return mRecordMap;
        }

        public int GetRecordCount()
        {
            return mRecordMap.Count;
        }

        public void ClearAll()
        {
            mRecordMap.Clear();
            mStringIndex.Clear();
        }

        /// <summary>
        /// Builds a record from a raw first-column value, converting it to a string or an int to
        /// match the index type.
        /// </summary>
        DataRecord _CreateRecord(object index)
        {
            if (_IsStringIndex())
                return CreateRecord(new Data(index).String());
            return CreateRecord(new Data(index).Int());
        }

        public bool serialize(ref DataBuffer data)
        {
            data.writeString(mTableIndex);
            mField.Serialize(ref data);
            data.write(mRecordMap.Count);
            // Records go out in the dictionary's enumeration order. Each record is written as one
            // value per field in column order, typed by that column's field type.
            foreach (DataRecord record in mRecordMap.Values)
            {
                for (int col = 0; col < mField.Count(); ++col)
                {
                    if (!data.writeValue(mField.GetField(col).mType, record.getObject(col)))
                        return false;
                }
            }
            return true;
        }

        public bool restore(ref DataBuffer data)
        {
            int count;
            if (!data.readString(out mTableIndex) || !mField.Restore(ref data) || !data.read(out count))
                return false;
            ClearAll();
            // One values array is reused for every record. Column 0 is set only through
            // _CreateRecord, and the loop below sets the rest.
            object[] values = new object[mField.Count()];
            for (int i = 0; i < count; ++i)
            {
                for (int col = 0; col < values.Length; ++col)
                {
                    if (!data.readValue(mField.GetField(col).mType, out values[col]))
                        return false;
                }
                // A table with no fields passes a null index, which becomes key 0.
                DataRecord record = _CreateRecord(values.Length > 0 ? values[0] : null);
                for (int col = 1; col < values.Length; ++col)
                    record.set(col, values[col]);
            }
            return true;
        }

        public bool SaveBinary(string fileName)
        {
            // The buffer starts at 1024 bytes; only the written part, up to tell(), goes to the
            // file.
            DataBuffer data = new DataBuffer(1024);
            if (!serialize(ref data))
                return false;
            try
            {
                using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    file.Write(data.mData, 0, data.tell());
                }
            }
            catch (Exception e)
            {
                // File errors are logged and reported as false rather than thrown.
                Logic.EventCenter.Log(LOG_LEVEL.ERROR, "Save table fail >" + fileName + " > " + e.Message);
                return false;
            }
            return true;
        }

        public bool LoadBinary(string fileName)
        {
            if (!File.Exists(fileName))
                return false;
            DataBuffer data = new DataBuffer(File.ReadAllBytes(fileName));
            return restore(ref data);
        }

        /// <summary>
        /// 读文本表格文件, 表格的 mTableIndex 是文件名
        /// </summary>
        public bool LoadTable(string fileName)
        {
            if (!File.Exists(fileName))
                return false;
            if (!LoadTableFromText(File.ReadAllText(fileName)))
                return false;
            // The name is set only after the text loads, so a failed load leaves mTableIndex as it
            // was.
            mTableIndex = Path.GetFileNameWithoutExtension(fileName);
            return true;
        }

        public bool LoadTableFromText(string text)
        {
            List<string[]> lines = new List<string[]>();
            // A leading byte-order mark is removed, lines are split on \n with any \r dropped, and
            // blank lines are skipped. The first two non-blank lines are therefore always names
            // and types.
            foreach (string line in text.TrimStart('\uFEFF').Split('\n'))
            {
                if (line.Trim().Length > 0)
                    lines.Add(line.TrimEnd('\r').Split('\t'));
            }
            // The names row and the types row must have the same number of columns; otherwise
            // nothing is cleared and false is returned.
            if (lines.Count < 2 || lines[0].Length != lines[1].Length)
                return false;

            mField.Clear();
            ClearAll();
            for (int col = 0; col < lines[0].Length; ++col)
            {
                FIELD_TYPE type;
                string typeName = lines[1][col].Trim().ToUpperInvariant();
                // Type names are case-insensitive and the prefix is optional, so "int" and
                // "FIELD_INT" both give FIELD_INT. A bad type returns false after fields and
                // records have already been cleared.
                if (!Enum.TryParse(typeName.StartsWith("FIELD_") ? typeName : "FIELD_" + typeName, out type))
                {
                    Logic.EventCenter.Log(LOG_LEVEL.ERROR, "Table field type error >" + lines[0][col] + " > " + lines[1][col]);
                    return false;
                }
                SetField(lines[0][col].Trim(), type, col);
            }
            for (int i = 2; i < lines.Count; ++i)
            {
                // Each row's first cell, as raw text, picks its key, and the other cells are
                // passed as strings. Cells beyond the field count are ignored, and short rows
                // leave later columns unset.
                DataRecord record = _CreateRecord(lines[i][0]);
                for (int col = 1; col < lines[i].Length && col < mField.Count(); ++col)
                    record.set(col, lines[i][col]);
            }
            return true;
        }

        /// <summary>
        /// 把值转成字段类型的值
        /// </summary>
        static public object ToFieldValue(FIELD_TYPE type, object value)
        {
            // Null stays null. Types without a case (FIELD_NULL, arrays, data, tables) return the
            // value unchanged. For example, FIELD_SHORT with "70000" reads 70000 and wraps to 4464
            // through the unchecked short cast.
            if (value == null)
                return null;
            Data d = new Data(value);
            switch (type)
            {
                case FIELD_TYPE.FIELD_BOOL: return d.Bool();
                case FIELD_TYPE.FIELD_BYTE: return (byte)d;
                case FIELD_TYPE.FIELD_SHORT: return (short)d;
                case FIELD_TYPE.FIELD_INT: return d.Int();
                case FIELD_TYPE.FIELD_UINT: return (uint)d;
                case FIELD_TYPE.FIELD_INT64: return d.Long();
                case FIELD_TYPE.FIELD_UINT64: return (ulong)d;
                case FIELD_TYPE.FIELD_FLOAT: return d.Float();
                case FIELD_TYPE.FIELD_DOUBLE: return d.Double();
                case FIELD_TYPE.FIELD_STRING: return d.String();
            }
            return value;
        }
    }
}
