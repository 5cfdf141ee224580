// Starts the game as the Player starts it, on a fresh data folder of the test's own.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class Game : IDisposable {
	public readonly string data = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

	public void Dispose() {
		if (Directory.Exists(data)) {
			Directory.Delete(data, true);
		}
	}

	// A launch in the test's process: the engine starts afresh, the game's statics are set up again by its scripts.
	public Host Launch() {
		Host host = new Host(data, new StringWriter());
		host.Start();
		return host;
	}

	// A launch of Player.dll in its own process, as a person runs it, with the commands on standard input.
	public string Play(params string[] commands) {
		string dir = Path.GetDirectoryName(typeof(Host).Assembly.Location);
		ProcessStartInfo info = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = dir
		};
		foreach (string a in new[] { Path.Combine(dir, "Player.dll"), "--data", data }) {
			info.ArgumentList.Add(a);
		}
		using (Process p = Process.Start(info)) {
			p.BeginErrorReadLine();
			p.StandardInput.Write(string.Join("\n", commands) + "\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(60000));
			return output.Replace("\r", "");
		}
	}

	public string File(string name) {
		return Path.Combine(data, name);
	}
}
