using System;

/// <summary>
/// The start: dotnet run --project example -- SCENE &lt; commands.txt
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Game.Start(args.Length > 0 ? args[0] : "MainMenu");
		Game.Run(Console.In);
	}
}
