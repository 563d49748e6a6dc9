using System;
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
	/// <summary>From the main menu to the first fight of a new career.</summary>
	public const string NEW_MATCH = "tap Play\ntap NewGame\ntap OK\nwait 4";

	readonly Process process;
	readonly StringBuilder log = new StringBuilder();
	int marks;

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
		process.OutputDataReceived += (s, e) =>
		{
			if (e.Data == null) return;
			lock (log)
			{
				log.Append(e.Data).Append('\n');
				if (e.Data == "> wait 0") marks++;
			}
		};
		process.BeginOutputReadLine();
	}

	public string Log { get { lock (log) return log.ToString(); } }

	public void Send(string command)
	{
		process.StandardInput.WriteLine(command);
		process.StandardInput.Flush();
	}

	int done;

	/// <summary>Runs the commands and returns once the host has carried them out.</summary>
	public void Do(params string[] commands)
	{
		foreach (string c in commands) Send(c);
		Send("wait 0");
		done++;
		var clock = Stopwatch.StartNew();
		while (Marks < done)
		{
			if (clock.Elapsed.TotalSeconds > 60 || process.HasExited) throw new TimeoutException("the host stopped answering:\n" + Log);
			Thread.Sleep(5);
		}
	}

	int Marks { get { lock (log) return marks; } }

	/// <summary>Runs the game on in steps until the log holds the text; false when it never does.</summary>
	public bool RunUntil(string text, float seconds = 120f, string step = "wait 0.1")
	{
		for (float t = 0f; t < seconds; t += 0.1f)
		{
			if (Log.Contains(text)) return true;
			Do(step);
		}
		return Log.Contains(text);
	}

	/// <summary>Runs both games on, at the clock's pace, until the log of the first holds the text.</summary>
	public static bool RunUntil(string text, HostRun watched, HostRun other, int seconds = 30)
	{
		var clock = Stopwatch.StartNew();
		while (clock.Elapsed.TotalSeconds < seconds)
		{
			if (watched.Log.Contains(text)) return true;
			watched.Send("wait 0.2");
			other.Send("wait 0.2");
			Thread.Sleep(250);
		}
		return watched.Log.Contains(text);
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
