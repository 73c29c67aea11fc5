/*
 * Loads all config tables from one pack in the persistent data folder and serves them by name
 * through the static Self instance. An index table inside the pack lists, per record, a table name
 * (INDEX) and the pack entry that holds it (FILE). Each entry is restored as a binary NiceTable.
 * The static getters return null or Data.NULL when a table is missing.
 */
using System.Collections.Generic;
using System.IO;
using DataTable;

/// <summary>
/// 全部配置表格, 从配置表格包读入, 按表格名字取
/// 包里的索引表格 (ConfigTable) 每条记录是 表格名字 INDEX 和它在包里的文件 FILE
/// </summary>
public class TableManager
{
    static public TableManager Self = new TableManager();

    protected Dictionary<string, NiceTable> mTableMap = new Dictionary<string, NiceTable>();

    static public TableManager GetMe()
    {
        return Self;
    }

    static public NiceTable GetTable(string tableName)
    {
        NiceTable table;
        Self.mTableMap.TryGetValue(tableName, out table);
        return table;
    }

    static public DataRecord GetRecord(string tableName, int index)
    {
        NiceTable table = GetTable(tableName);
        return table == null ? null : table.GetRecord(index);
    }

    static public Data GetData(string tableName, int index, string fieldName)
    {
        NiceTable table = GetTable(tableName);
        return table == null ? Data.NULL : table.GetData(index, fieldName);
    }

    public void ClearAll()
    {
        mTableMap.Clear();
    }

    /// <summary>
    /// 读更新目录下的配置表格包
    /// </summary>
    public bool LoadFromPack(string packFileName, string configTableName)
    {
        string fileName = Path.Combine(UnityEngine.Application.persistentDataPath, packFileName);
        if (!File.Exists(fileName))
            return false;
        DataBuffer data = new DataBuffer(File.ReadAllBytes(fileName));
        ResourcesPack pack = new ResourcesPack();
        // The pack must load fully before the index table is read. Tables are added to mTableMap
        // without clearing it, so tables from earlier loads stay unless ClearAll is called.
        return pack.load(packFileName, data) && _LoadConfigFromPack(pack, configTableName, packFileName);
    }

    public bool _LoadConfigFromPack(ResourcesPack pack, string configTableName, string packName)
    {
        DataBuffer indexData = pack.loadResource(configTableName);
        NiceTable configTable = new NiceTable();
        if (indexData == null || !configTable.restore(ref indexData))
        {
            Logic.EventCenter.Log(LOG_LEVEL.ERROR, "Config table index load fail >" + packName + " > " + configTableName);
            return false;
        }
        bool bAllSucceed = true;
        foreach (DataRecord record in configTable.GetAllRecord().Values)
        {
            string tableName = record.getString("INDEX");
            string fileName = record.getString("FILE");
            DataBuffer data = pack.loadResource(fileName);
            NiceTable table = new NiceTable();
            // A missing or broken entry is logged and skipped while the other tables still load,
            // and the result is false if any entry failed. A repeated INDEX name replaces the
            // earlier table.
            if (data != null && table.restore(ref data))
            {
                mTableMap[tableName] = table;
            }
            else
            {
                Logic.EventCenter.Log(LOG_LEVEL.ERROR, "Config table load fail >" + packName + " > " + fileName);
                bAllSucceed = false;
            }
        }
        return bAllSucceed;
    }
}
