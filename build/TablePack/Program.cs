// Packs the plain text config tables into the table pack that TableManager reads (t_configtable.bytes), and the
// plain text walk maps of the scenes (MapPath/<name>.txt) into the MapPath/<name>.bytes that the scenes load.
using System;
using System.IO;
using DataTable;

static class Program
{
    // TablePack <config text folder> <pack file> [<map text folder> <map folder>]
    static int Main(string[] args)
    {
        if (args.Length >= 4 && !PackMaps(args[2], args[3]))
        {
            return 1;
        }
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

    // each walk map as its scene reads it (GameScene.InitWalkPath and its overrides): a table (its first line the
    // field names, tab-separated: a stage's walk paths) serialized as the config tables are; else a grid of cells
    // (BlockData: the town's): a line a row, the last line y = 0, '.' a cell to walk on, any other character blocked
    static bool PackMaps(string textFolder, string mapFolder)
    {
        Directory.CreateDirectory(mapFolder);
        string[] files = Directory.GetFiles(textFolder, "*.txt");
        foreach (string file in files)
        {
            string[] lines = File.ReadAllText(file).Replace("\r", "").TrimEnd('\n').Split('\n');
            DataBuffer data = new DataBuffer();
            if (lines[0].Contains("\t"))
            {
                NiceTable table = new NiceTable();
                if (!table.LoadTable(file))
                {
                    Console.Error.WriteLine("Walk path table error > " + file);
                    return false;
                }
                table.serialize(ref data);
            }
            else
            {
                int width = 0;
                foreach (string line in lines)
                {
                    width = Math.Max(width, line.Length);
                }
                data.write(width);
                data.write(lines.Length);
                for (int y = 0; y < lines.Length; ++y)
                {
                    string row = lines[lines.Length - 1 - y];
                    for (int x = 0; x < width; ++x)
                    {
                        data.write((byte)(x < row.Length && row[x] == '.' ? 0 : 1));
                    }
                }
            }
            using (FileStream stream = new FileStream(Path.Combine(mapFolder, Path.GetFileNameWithoutExtension(file) + ".bytes"), FileMode.Create, FileAccess.Write))
            {
                stream.Write(data.mData, 0, data.tell());
            }
        }
        Console.WriteLine("Packed " + files.Length + " walk maps > " + mapFolder);
        return true;
    }
}
