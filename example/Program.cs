// The start: loads the scene, then reads the player's commands from standard input, or from the
// file named as the argument, one a line, and prints what the player sees and hears.
using System;
using System.IO;

public static class Program
{
	public static void Main(string[] args)
	{
		TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		Host host = new Host();
		host.Wait(0.1f);
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
			{
				Console.WriteLine("> " + line.Trim());
			}
			host.Run(line);
		}
	}
}
