// Stand-in for the game's VS server: starts it on 127.0.0.1 at the port named on the command line.
using System;
using System.Threading;

namespace VSServer
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			int port = 8080;
			if (args.Length > 0 && !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: dotnet run --project stubs/VSServer -- PORT");
				return 2;
			}
			using (Server server = Server.Start(port))
			{
				server.Log = Console.Out;
				Console.WriteLine("VS server stand-in listening on http://127.0.0.1:" + server.Port + "/<appName>/ (Ctrl+C stops it)");
				ManualResetEvent stop = new ManualResetEvent(false);
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
				stop.WaitOne();
			}
			return 0;
		}
	}
}
