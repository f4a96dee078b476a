using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Game.Tests.Boot
{
	// The game-server stand-in (stubs/Server, built with the solution) run on a free port for the tests that talk to it.
	public sealed class ServerProcess : IDisposable
	{
		private readonly Process process;

		public ServerProcess()
		{
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "stubs", "Server")))
			{
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			}
			string dll = Directory.GetFiles(Path.Combine(dir, "stubs", "Server", "bin"), "Server.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).First();
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port) { RedirectStandardOutput = true, UseShellExecute = false });
			process.StandardOutput.ReadLine();
			Url = "http://127.0.0.1:" + port;
		}

		public string Url { get; private set; }

		public void Dispose()
		{
			process.Kill();
			process.Dispose();
		}
	}
}
