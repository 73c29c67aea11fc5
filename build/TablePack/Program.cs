// Packs the plain text config tables into the table pack that TableManager reads (t_configtable.bytes).
using System;
using System.IO;
using DataTable;

static class Program
{
    // TablePack <config text folder> <pack file>
    static int Main(string[] args)
    {
        ResourcesPack pack = new ResourcesPack();
        NiceTable index = new NiceTable();
        index.SetField("INDEX", FIELD_TYPE.FIELD_STRING, 0);
        index.SetField("FILE", FIELD_TYPE.FIELD_STRING, 1);

        string[] files = Directory.GetFiles(args[0], "*.txt");
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            NiceTable table = new NiceTable();
            if (!table.LoadTable(file))
            {
                Console.Error.WriteLine("Table text error > " + file);
                return 1;
            }
            string packName = "Config/" + table.mTableIndex + ".bytes";
            DataBuffer data = new DataBuffer();
            table.serialize(ref data);
            pack.append(packName, data);
            index.CreateRecord(table.mTableIndex).set("FILE", packName);
        }

        DataBuffer indexData = new DataBuffer();
        index.serialize(ref indexData);
        pack.append("Config/ConfigTable.bytes", indexData);

        DataBuffer packData = new DataBuffer();
        pack.serialize(ref packData);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(args[1])));
        using (FileStream stream = new FileStream(args[1], FileMode.Create, FileAccess.Write))
        {
            stream.Write(packData.mData, 0, packData.tell());
        }
        Console.WriteLine("Packed " + files.Length + " tables > " + args[1]);
        return 0;
    }
}
