using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Tests fetch no reward feed from outside: scenes without a feed server of their own get a port on
// this machine that refuses, so the feed comes empty.
public static class Offline
{
	public const string FeedUrl = "http://127.0.0.1:1/";

	[ModuleInitializer]
	internal static void Init() => CWebCom.FeedUrl = FeedUrl;
}
