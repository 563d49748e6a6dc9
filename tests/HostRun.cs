using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

// Every test starts game processes, and games on this machine share fixed ports: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game's start command (the host) on typed commands and reads what it prints.</summary>
sealed class HostRun : IDisposable
{
	readonly Process process;
	readonly List<string> lines = new List<string>();

	/// <summary>A new data folder, with saved values written as "Key=value" lines.</summary>
	public static string Data(params string[] prefs)
	{
		string dir = Path.Combine(Path.GetTempPath(), "boxing-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		if (prefs.Length > 0) File.WriteAllLines(Path.Combine(dir, "prefs.txt"), prefs);
		return dir;
	}

	/// <summary>Runs the commands to the end and returns the whole log.</summary>
	public static string Run(string data, int seed, params string[] commands)
	{
		using (var host = new HostRun(data, seed))
		{
			foreach (string c in commands) host.Send(c);
			host.Send("quit");
			if (!host.process.WaitForExit(120000)) throw new TimeoutException("the host did not end");
			host.process.WaitForExit();
			return host.Log;
		}
	}

	public HostRun(string data, int seed, params string[] options)
	{
		var info = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
			StandardOutputEncoding = Encoding.UTF8
		};
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		foreach (string o in new[] { "--seed", seed.ToString(), "--data", data, "--announce", "127.0.0.1" }) info.ArgumentList.Add(o);
		foreach (string o in options) info.ArgumentList.Add(o);
		process = Process.Start(info);
		process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
		process.BeginOutputReadLine();
	}

	public string Log { get { lock (lines) return string.Join("\n", lines); } }

	public void Send(string command)
	{
		process.StandardInput.WriteLine(command);
		process.StandardInput.Flush();
	}

	/// <summary>Sends "wait 1" until the log holds the text, for at most the given seconds of the clock.</summary>
	public bool WaitFor(string text, int seconds = 30)
	{
		var clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			if (Log.Contains(text)) return true;
			Send("wait 0.5");
			Thread.Sleep(300);
		}
		return Log.Contains(text);
	}

	/// <summary>The text printed after the last time the marker was printed.</summary>
	public static string After(string log, string marker)
	{
		int i = log.LastIndexOf(marker, StringComparison.Ordinal);
		return i < 0 ? string.Empty : log.Substring(i + marker.Length);
	}

	public void Dispose()
	{
		try
		{
			if (!process.HasExited)
			{
				Send("quit");
				if (!process.WaitForExit(5000)) process.Kill();
			}
		}
		catch (Exception) { }
		process.Dispose();
	}
}
