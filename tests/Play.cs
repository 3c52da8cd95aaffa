using System.IO;
using UnityEngine;

// starts each test on a fresh engine, game state and saved-data folder; scenes are driven as the host does
public static class Play
{
	public static void NewEngine()
	{
		Engine.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		Engine.PersistentDataPath = dir;
		Random.seed = 1;
		MapSelect.gameData = null;
		MapSelect.level = 0;
		MapSelect.mode = MapSelect.CAMPAIGN;
		Options.options = null;
		Social.SocialNetwork.Reset();
	}

	// a new host on that scene, its first screen read
	public static Player Start(string scene)
	{
		NewEngine();
		Player player = new Player(scene);
		player.Changes();
		return player;
	}
}
