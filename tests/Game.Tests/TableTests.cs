/*
 * Checks the table layer in three ways. It loads the packed config table shipped beside the test
 * binaries into TableManager and reads known values. It checks what lookups return for a missing
 * record, field or table. It writes a hand-built NiceTable with SaveBinary and reads it back with
 * LoadBinary. Each reading test reloads the pack itself, so the result does not depend on test
 * order.
 */
using System;
using System.IO;
using DataTable;
using Xunit;

// The shipped table pack loads through TableManager; tables save and load back whole.
public class TableTests
{
    static void LoadShippedPack()
    {
        // The pack is read whole from the Resources folder under the test run's base directory,
        // and its load must report success.
        string packFile = Path.Combine(AppContext.BaseDirectory, "Resources", "t_configtable.bytes");
        ResourcesPack pack = new ResourcesPack();
        Assert.True(pack.load("t_configtable.bytes", new DataBuffer(File.ReadAllBytes(packFile))));
        // The manager is cleared before each load, so these tests never see tables left from an
        // earlier load.
        TableManager.GetMe().ClearAll();
        Assert.True(TableManager.Self._LoadConfigFromPack(pack, "Config/ConfigTable.bytes", "ConfigTable.pak"));
    }

    [Fact]
    public void ShippedPackLoadsThroughTableManager()
    {
        LoadShippedPack();
        NiceTable global = TableManager.GetTable("GlobalConfig");

        Assert.Equal(60f, (float)global.GetData("TRACE_SCALE", "VALUE"));
        Assert.Equal(0, (int)global.GetData("TRACE_EFFECT_6", "VALUE"));
        Assert.Equal("GlobalConfig", global.mTableIndex);
        Assert.NotNull(TableManager.GetTable("WindowConfig"));
        // The relations table must exist even though it holds no records.
        Assert.Equal(0, TableManager.GetTable("ConfigRelations").GetRecordCount());
    }

    [Fact]
    public void MissingRecordOrFieldAnswersEmpty()
    {
        LoadShippedPack();
        NiceTable global = TableManager.GetTable("GlobalConfig");

        Assert.Null(global.GetRecord("NO_SUCH_KEY"));
        // For a key with no record, GetData casts to an empty string and also to 0.
        Assert.Equal(string.Empty, (string)global.GetData("NO_SUCH_KEY", "VALUE"));
        Assert.Equal(0, (int)global.GetData("NO_SUCH_KEY", "VALUE"));
        // Asking an existing record for an unknown field also casts to an empty string.
        Assert.Equal(string.Empty, (string)global.GetRecord("TRACE_SCALE")["NO_SUCH_FIELD"]);
        Assert.Equal(0f, (float)TableManager.GetData("CharBase", 1, "MOVE_SPEED"));
        Assert.Null(TableManager.GetTable("NoSuchTable"));
    }

    [Fact]
    public void TableSavedWithSaveBinaryLoadsBackWhole()
    {
        NiceTable table = new NiceTable();
        table.SetField("INDEX", FIELD_TYPE.FIELD_INT, 0);
        table.SetField("NAME", FIELD_TYPE.FIELD_STRING, 1);
        table.SetField("SPEED", FIELD_TYPE.FIELD_FLOAT, 2);
        // The table index is a string of its own, and it must come back as "7" after the round
        // trip.
        table.mTableIndex = "7";
        // Record 3 gets only NAME, so its SPEED stays unset when it is saved.
        table.CreateRecord(3).set("NAME", "三号");
        DataRecord r = table.CreateRecord(5);
        r.set("NAME", "five");
        r.set("SPEED", 2.5f);

        // A Guid in the file name keeps concurrent runs from sharing a file.
        string file = Path.Combine(Path.GetTempPath(), "logic-table-" + Guid.NewGuid().ToString("N") + ".bytes");
        Assert.True(table.SaveBinary(file));
        NiceTable loaded = new NiceTable();
        Assert.True(loaded.LoadBinary(file));
        File.Delete(file);

        Assert.Equal("7", loaded.mTableIndex);
        Assert.Equal(3, loaded.GetField().Count());
        Assert.Equal("SPEED", loaded.GetField().GetField(2).getName());
        // Two records were created, with keys 3 and 5, and both must survive the round trip.
        Assert.Equal(2, loaded.GetRecordCount());
        Assert.Equal("三号", (string)loaded.GetData(3, "NAME"));
        Assert.Equal(5, loaded.GetRecord(5).getIndex());
        Assert.Equal(2.5f, (float)loaded.GetRecord(5)["SPEED"]);
        // The file was deleted above, so a second load must report failure.
        Assert.False(loaded.LoadBinary(file));
    }
}
