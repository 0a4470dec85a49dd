using System.IO;
using UnityEngine;
using Xunit;

// The start: the example's scene builder brings the game from its splash to the main menu.
public class StartTests
{
	[Fact]
	public void GameStartsAtTheMainMenu()
	{
		string prefs = Path.Combine(Path.GetTempPath(), "starttests-" + Path.GetRandomFileName(), "prefs.txt");
		CGame game = GameScene.Build(GameScene.FindRoot(), prefs);
		StubEngine.Frame();
		Assert.Equal(CGame.eGameState.SPLASH, game.GameState);
		for (int i = 0; i < 300 && game.GameState == CGame.eGameState.SPLASH; i++)
			StubEngine.Frame();
		Assert.Equal(CGame.eGameState.MAIN, game.GameState);
		Assert.True(game.uiMainObj.activeSelf);
		Assert.False(game.uiSplashObj.activeSelf);
	}
}
