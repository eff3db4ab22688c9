/*
 * Starts a Python static file server over stubs/cdn for every test class in the ContentServer
 * collection; xUnit builds one shared instance through ContentServerCollection and disposes it
 * after the collection's tests. The server's output is redirected and read asynchronously into
 * empty handlers, so none of it reaches the test output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

/// <summary>
/// The content server (stubs/cdn on 127.0.0.1:18080) for the tests that need it: started unless one
/// already answers, and stopped at the end if started here.
/// </summary>
public sealed class ContentServer : IDisposable
{
	public const int Port = 18080;
	readonly System.Diagnostics.Process server;

	public ContentServer()
	{
		if (Answers())
		{
			return;
		}
		var start = new ProcessStartInfo("python3", "-m http.server --bind 127.0.0.1 --directory " + Path.Combine(Repo(), "stubs", "cdn") + " " + Port)
		{
			RedirectStandardOutput = true,
			RedirectStandardError = true
		};
		server = System.Diagnostics.Process.Start(start);
		server.OutputDataReceived += (s, e) => { };
		server.ErrorDataReceived += (s, e) => { };
		server.BeginOutputReadLine();
		server.BeginErrorReadLine();
		// Polls the port up to 100 times at 100 ms, so it waits about 10 s at most; if the server
		// still doesn't answer, the constructor returns anyway.
		for (int i = 0; i < 100 && !Answers(); i++)
		{
			Thread.Sleep(100);
		}
	}

	static bool Answers()
	{
		try
		{
			using var client = new TcpClient();
			client.Connect("127.0.0.1", Port);
			return true;
		}
		catch (SocketException)
		{
			return false;
		}
	}

	/// <summary>
	/// CallerFilePath fills in this source file's path at compile time; two GetDirectoryName calls
	/// climb from tests/ContentServer.cs to the repository root.
	/// </summary>
	static string Repo([CallerFilePath] string file = "")
	{
		return Path.GetDirectoryName(Path.GetDirectoryName(file));
	}

	public void Dispose()
	{
		if (server != null && !server.HasExited)
		{
			server.Kill();
			server.WaitForExit();
		}
	}
}

[CollectionDefinition("ContentServer")]
public class ContentServerCollection : ICollectionFixture<ContentServer>
{
}
