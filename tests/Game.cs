// Starts the game as the Player starts it, on a fresh data folder of the test's own.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class Game : IDisposable {
	public readonly string data = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

	// The game's statics go back to what a new process has, for the next test's launch in this process.
	public void Dispose() {
		Constants.isGamePlayMode = false;
		Constants.isGamePaused = false;
		Constants.CURRENT_LEVEL = 1;
		Constants.GAMEMODETYPE = GameMode.CLASSIC;
		Time.timeScale = 1;
		s_classic_gameplay.isHelpRunning = false;
		s_megaBonusManager.currentDay = 0;
		LocalNotificationPlugin.opened = string.Empty;
		s_inapp_manager.paidForTest = false;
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

	// A launch on which the player agrees to the policy and closes what comes over the main menu.
	public Host LaunchAgreed() {
		Host host = Launch();
		host.Run("tap btn_agree");
		host.Run("wait 2");
		for (int i = 0; i < 5 && host.TopScreen != "p_mainscreen"; i++) {
			host.Run("back");
		}
		return host;
	}

	// Starts a classic level as the map does once a level is tapped: the screen on top (the map, the menu
	// or the result over a level) closes; a level already on screen is reused.
	public void StartLevel(Host host, int level) {
		Constants.CURRENT_LEVEL = level;
		Constants.GAMEMODETYPE = GameMode.CLASSIC;
		if (host.TopScreen != "p_gameplay_classic") {
			UnityEngine.Object.Destroy(PopupManager.sInstance.popScreen());
		}
		Levelmanager.startLevel();
		host.Run("wait 1");
	}

	// What the game logs while the commands run.
	public static string Logged(Host host, params string[] commands) {
		TextWriter error = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try {
			foreach (string command in commands) {
				host.Run(command);
			}
		} finally {
			Console.SetError(error);
		}
		return log.ToString();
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
