// The start: does the host's part for the scripts (builds scenes, runs frames, relays host messages from standard input).
using System;
using System.Text;

public static class Program {
	public static int Main(string[] args) {
		Console.OutputEncoding = new UTF8Encoding(false);
		Console.InputEncoding = new UTF8Encoding(false);
		Host.Start(args.Length > 0 ? args[0] : Consts.Scene_Opening);
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!Host.Execute(line)) break;
		return 0;
	}
}
