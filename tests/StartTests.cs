// The start as a job: the Player run as a person runs it, on a fresh data folder.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class StartTests : IDisposable {
	string data = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));

	public void Dispose() {
		if (Directory.Exists(data)) {
			Directory.Delete(data, true);
		}
	}

	// Runs Player.dll in its own process (game statics start fresh) with the commands on stdin.
	string Play(params string[] commands) {
		string dir = Path.GetDirectoryName(typeof(Host).Assembly.Location);
		ProcessStartInfo info = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = dir
		};
		foreach (string a in new[] { Path.Combine(dir, "Player.dll"), "--data", data }) {
			info.ArgumentList.Add(a);
		}
		using (Process p = Process.Start(info)) {
			p.ErrorDataReceived += (s, e) => { };
			p.BeginErrorReadLine();
			p.StandardInput.Write(string.Join("\n", commands) + "\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(60000));
			return output;
		}
	}

	[Fact]
	public void LaunchShowsTheMainMenuBehindTheConsentPopup() {
		string output = Play("wait 3", "show");
		Assert.Contains("screens: p_mainscreen > p_GDPRpopup", output);
		Assert.Contains("button btn_agree", output);
		Assert.EndsWith("top: p_GDPRpopup", output.Trim());
		Assert.DoesNotContain("loadingScreen", output);
		Assert.False(File.Exists(Path.Combine(data, "GameData.xml")));
	}

	[Fact]
	public void AgreeingSavesConsentAndCreatesTheGameData() {
		string output = Play("wait 3", "tap btn_agree", "wait 2", "show");
		Assert.Contains("screens: p_mainscreen", output);
		Assert.DoesNotContain("p_GDPRpopup", output.Substring(output.IndexOf("objects:")));
		Assert.True(File.Exists(Path.Combine(data, "GameData.xml")));
		Assert.True(File.Exists(Path.Combine(data, "LevelManager.xml")));
		string again = Play("wait 3", "show");
		Assert.Contains("screens: p_mainscreen", again);
		Assert.DoesNotContain("p_GDPRpopup", again);
	}

	[Fact]
	public void DecliningClosesThePopupWithoutGameData() {
		string output = Play("wait 3", "tap btn_decline", "wait 2", "show");
		Assert.Contains("screens: p_mainscreen\n", output.Replace("\r", ""));
		Assert.False(File.Exists(Path.Combine(data, "GameData.xml")));
		Assert.DoesNotContain("p_GDPRpopup", Play("wait 3", "show"));
	}

	[Fact]
	public void BackOnTheMainMenuAsksBeforeQuitting() {
		string output = Play("wait 3", "tap btn_decline", "back", "show", "tap btn_back", "show");
		string[] shows = output.Split("objects: ");
		Assert.Contains("[p_QuitGame]", shows[1]);
		Assert.DoesNotContain("p_QuitGame", shows[2]);
		output = Play("back", "tap btn_quit", "wait 5", "show");
		Assert.Contains("the game quit", output);
		Assert.DoesNotContain("objects:", output);
	}
}
