// The start: runs the game on the engine stand-in and passes a person's commands to it, one a line.
using System.IO;

public static class Program {
	public static int Main(string[] args) {
		string dataDir = "playerdata";
		string commandsFile = null;
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--data" && i + 1 < args.Length) {
				dataDir = args[++i];
			} else if (args[i] == "--notification" && i + 1 < args.Length) {
				LocalNotificationPlugin.opened = args[++i];
			} else {
				commandsFile = args[i];
			}
		}
		TextReader commands = commandsFile != null ? new StreamReader(commandsFile) : System.Console.In;
		Host.Run(commands, System.Console.Out, dataDir);
		return 0;
	}
}
