using System.IO;
using UnityEngine;

// starts each test on a fresh engine, game state and saved-data folder; scenes are driven as the host does
public static class Play
{
	/// <summary>
	/// gives each test its own random temp folder for saved data, so saves never pass from one test
	/// to the next. The static map, option and social state is set back by hand, and the seed is
	/// fixed so random rolls repeat.
	/// </summary>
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

	// campaign level 1 with the given hero (GameData.hero, 0: none; heroes 4-6 bought in the menu), its instruction skipped; edit changes the level asset first
	public static Player Level1(int hero, System.Action<Transform> edit = null)
	{
		NewEngine();
		// edits the loaded level asset before the defence scene is built from it.
		edit?.Invoke((Resources.Load("Levels/Level1/Level1") as GameObject).transform);
		MapSelect.gameData = new GameData();
		MapSelect.gameData.hero = hero;
		// heroes 4, 5 and 6 map to HERO_1, HERO_2 and HERO_3 through hero - 4, so a hero above 6
		// throws on the index.
		if(hero > 3) {
			new Player("menu");
			// must come before the purchase so that this purchase pays.
			Prime31.StoreKitBinding.PayNextPurchase();
			MyStoreKitGUIManager.instance.PurchaseProduct(new[] { MyStoreKitGUIManager.HERO_1, MyStoreKitGUIManager.HERO_2, MyStoreKitGUIManager.HERO_3 }[hero - 4]);
		}
		Player player = new Player("defence");
		player.Do("wait 1");
		player.Do("click UI Root/Instruction/SkipButton");
		return player;
	}

	// an enemy put on lane 0 as the game's own spawners do (Summon, Product); still: it keeps its place
	public static Enemy Spawn(Player p, string name, Vector3 pos, bool still = true)
	{
		GameObject go = Object.Instantiate(GameManager.GetPrefabs(name), pos, Quaternion.identity) as GameObject;
		go.name = name;
		Enemy e = go.GetComponent<Enemy>();
		e.SetPath(GameManager.instance.GetMap().GetPath(0));
		// the enemy heads for point 1 of lane 0's path, as if it had just left its start.
		e.SetPathIndex(1);
		// parented under enemyGroup so Enemies() finds it.
		go.transform.parent = GameManager.instance.enemyGroup;
		p.Do("wait 0.05");
		// speed and attack are cut only after the wait, so they come after its first frames.
		if(still) {
			e.SetSpeed(0);
			e.canAttack = false;
		}
		return e;
	}

	public static string Text(string path)
	{
		return Player.Find(path).GetComponent<UILabel>().text;
	}

	public static int Gold()
	{
		// throws if the label holds anything but a plain integer.
		return int.Parse(Text("UI Root/WaveInfo/GoldText"));
	}

	public static Enemy[] Enemies()
	{
		return GameManager.instance.enemyGroup.GetComponentsInChildren<Enemy>();
	}

	// the incoming button of that lane clicked twice (mark, then call); what the call shows
	public static string CallWave(Player player, string lane = "Lane0")
	{
		player.Do("click UI Root/IncommingGroup/" + lane);
		return player.Do("click UI Root/IncommingGroup/" + lane);
	}

	// the slot picked (pick: "tap X Z" or "click PATH"), then the build board's button clicked twice (mark, then build); what the last click shows
	public static string Build(Player player, string pick, string type)
	{
		player.Do(pick);
		player.Do("click UI Root/IngameBoards/BuildBoard/" + type);
		return player.Do("click UI Root/IngameBoards/BuildBoard/" + type);
	}

	// waits step by step until done holds, for at most that many seconds
	public static void WaitFor(Player player, System.Func<bool> done, float seconds, float step = 1)
	{
		// done is checked before every wait, so nothing waits if it already holds. 40 seconds at
		// step 1 means at most 40 waits. The step is written with a dot whatever the culture.
		for(float t = 0; t < seconds && !done(); t += step) {
			player.Do("wait " + step.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
