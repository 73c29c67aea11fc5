// The game server stand-in's start: loads the config tables that the client reads too (Resources/t_configtable.bytes,
// packed by the build) and listens on 127.0.0.1 at the port of its setting (GameServer.txt, PORT=...); its log (the game's LOG, which writes only when CommonParam.LogToFile says so) goes to standard error.
// Its console takes the operator's commands, one a line from standard input: `notice TEXT` tells every player (NotifyGMWindow)
using System;
using System.Collections.Concurrent;
using System.Threading;
using DataTable;

public class Program
{
    const float FRAME_TIME = 0.02f;

    static public int Main(string[] args)
    {
        CommonParam.LogToFile = true;
        ResourcesPack tablePack = new ResourcesPack();
        if (!tablePack.load("t_configtable.bytes", GameCommon.LoadData("t_configtable.bytes", LOAD_MODE.BYTES_RES))
            || !TableManager.Self._LoadConfigFromPack(tablePack, "Config/ConfigTable.bytes", "ConfigTable.pak"))
        {
            Console.Error.WriteLine("Resources/t_configtable.bytes can't be loaded");
            return 1;
        }
        DataCenter.Self.LoadConfigData();
        GameServer server = new GameServer();
        int port = server.GetIntSetting("PORT");
        if (port <= 0)
        {
            Console.Error.WriteLine("GameServer.txt must hold PORT=<port>");
            return 1;
        }
        server.Start(port);
        ConcurrentQueue<string> commandQueue = new ConcurrentQueue<string>();
        Thread console = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                commandQueue.Enqueue(line.Trim());
            }
        });
        console.IsBackground = true;
        console.Start();
        while (true)
        {
            string command;
            while (commandQueue.TryDequeue(out command))
            {
                if (command.StartsWith("notice "))
                {
                    server.mTownServer.SendGMNotice(command.Substring(7).Trim());
                }
            }
            server.Process(FRAME_TIME);
            Thread.Sleep((int)(FRAME_TIME * 1000));
        }
    }
}
