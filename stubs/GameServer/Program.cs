// Stand-in for the game's server (not rebuilt): start as `GameServer PORT DATA_FOLDER`, runs until killed.
using System;
using System.Threading;

int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
string folder = args.Length > 1 ? args[1] : "serverdata";
GameServerHost host = GameServerHost.Start(port, folder);
Console.WriteLine("listening on " + host.Url + " (data: " + host.DataFolder + ")");
Thread.Sleep(Timeout.Infinite);
