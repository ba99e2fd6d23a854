// Stand-in for the maker's web servers: starts WebServer on 127.0.0.1 and runs until Enter, Ctrl+C or kill.
// Usage: WebServices [port] [folder]   (defaults: 8088, the "files" folder next to the program)
using System;
using System.IO;
using System.Threading;

namespace WebServices
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8088;
			string folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "files");
			using (WebServer server = new WebServer(port, folder))
			{
				server.Start();
				Console.WriteLine("Serving http://127.0.0.1:" + port + "/ from " + folder + "; Enter or Ctrl+C stops.");
				ManualResetEvent stop = new ManualResetEvent(false);
				Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e) { e.Cancel = true; stop.Set(); };
				new Thread(delegate() { if (Console.ReadLine() != null) stop.Set(); }) { IsBackground = true }.Start(); // no input at all (started in the background): runs until stopped
				stop.WaitOne();
			}
			return 0;
		}
	}
}
