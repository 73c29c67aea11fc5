/*
 * Value types for table fields and data values; FieldIndex stores each one as a single byte, and
 * text tables name them with or without the FIELD_ prefix.
 */
namespace DataTable
{
    /// <summary>
    /// 表格字段和 NiceData 数据值的类型
    /// </summary>
    public enum FIELD_TYPE : byte
    {
        FIELD_NULL,
        FIELD_BOOL,
        FIELD_BYTE,
        FIELD_SHORT,
        FIELD_INT,
        FIELD_UINT,
        FIELD_INT64,
        FIELD_UINT64,
        FIELD_FLOAT,
        FIELD_DOUBLE,
        FIELD_STRING,
        FIELD_INT_ARRAY,
        FIELD_DATA,
        FIELD_NICEDATA,
        FIELD_ARRAYDATA,
        FIELD_TABLE,
    }
}
