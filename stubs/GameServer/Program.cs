// The game server stand-in's start: listens on 127.0.0.1 at the port of its one setting (GameServer.txt, PORT=...);
// its log (the game's LOG, which writes only when CommonParam.LogToFile says so) goes to standard error
using System;
using System.IO;
using System.Threading;

public class Program
{
    const float FRAME_TIME = 0.02f;

    static public int Main(string[] args)
    {
        int port = 0;
        string setting = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameServer.txt")).Trim();
        if (!setting.StartsWith("PORT=") || !int.TryParse(setting.Substring(5), out port))
        {
            Console.Error.WriteLine("GameServer.txt must hold PORT=<port>");
            return 1;
        }
        CommonParam.LogToFile = true;
        GameServer server = new GameServer();
        server.Start(port);
        while (true)
        {
            server.Process(FRAME_TIME);
            Thread.Sleep((int)(FRAME_TIME * 1000));
        }
    }
}
