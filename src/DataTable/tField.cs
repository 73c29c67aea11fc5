/*
 * One table column: its name, value type and column position, as created by FieldIndex.SetField.
 */
namespace DataTable
{
    /// <summary>
    /// 表格的一个字段: 名字, 类型, 所在列
    /// </summary>
    public class tField
    {
        public string mName;
        public FIELD_TYPE mType;
        public int mCol;

        public tField(string name, FIELD_TYPE type, int col)
        {
            mName = name;
            mType = type;
            mCol = col;
        }

        public string getName()
        {
            return mName;
        }
    }
}
