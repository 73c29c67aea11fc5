using System.Collections.Generic;

namespace DataTable
{
    /// <summary>
    /// 表格的全部记录, 按记录的序号
    /// </summary>
    public class DataRecordSet : Dictionary<int, DataRecord>
    {
    }
}
