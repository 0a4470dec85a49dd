using System;
using System.IO;
using System.Linq;

// `game` or `editor`: builds that scene from the repo's level data, runs a few frames, then plays
// each line typed on standard input through Driver and prints what it returns. The game gets its
// reward feed and its network check from a RewardFeedServer on this machine.
public static class Program
{
	public static int Main(string[] args)
	{
		string root = GameScene.FindRoot();
		if (args.Length > 0 && args[0] == "editor")
			EditorScene.Build(root);
		else if (args.Length > 0 && args[0] == "game")
		{
			RewardFeedServer feed = new RewardFeedServer(File.ReadAllText(Path.Combine(root, "stubs", "Services", "RewardFeed.xml")));
			CWebCom.FeedUrl = InternetReachabilityVerifier.CheckUrl = feed.Url;
			GameScene.Build(root);
		}
		else
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- game|editor");
			return 2;
		}
		Console.WriteLine(Driver.Do("wait 0.1").Split('\n')[0]);
		for (string line; (line = Console.ReadLine()) != null; )
		{
			if (line.Trim() == "") continue;
			Console.WriteLine("> " + line);
			try
			{
				Console.Write(Driver.Do(line));
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + string.Join("\n", e.ToString().Split('\n').Take(3)));
			}
		}
		return 0;
	}
}
