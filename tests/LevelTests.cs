/*
 * Plays level 1 through the host's scenes and checks its rules from the outside. Play.Level1
 * starts the level, the Player is driven by text commands such as wait, tap and click, and UI
 * state is read back by object path. The tests cover enemies walking and leaking, tower building
 * and its gold, refusal when gold runs short, and the win and loss boards with their stars.
 * ClearWaves repeats Kill until the result board is active; Kill hits every enemy, lets a second
 * pass and closes the new-enemy board. State is read from the static GameManager.instance and
 * MapSelect.gameData.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// level 1 played from the menu, through the host's scenes
public class LevelTests
{
	[Fact]
	public void ACalledWaveWalksItsLaneAndALeakCostsHearts()
	{
		Player player = Play.Level1(0);
		Play.CallWave(player, "Lane0");
		player.Do("wait 0.5");
		Enemy first = Play.Enemies()[0];
		// Half a second after the wave is called, the first enemy is still near the start of lane
		// 0: x below -55 and z within 8 of 40.
		Assert.True(first.transform.position.x < -55 && System.Math.Abs(first.transform.position.z - 40) < 8);
		player.Do("wait 3");
		// Three seconds later its x has risen past -50, so it is walking east along the lane.
		Assert.True(first.transform.position.x > -50);

		// At about 30.5 s no enemy has leaked yet and the hearts still read 20; by about 50.5 s at
		// least one has, and the counter has reached wave 2 of 8.
		player.Do("wait 30");
		Assert.Equal("20", Play.Text("UI Root/WaveInfo/HeartText"));
		player.Do("wait 20");
		Assert.True(int.Parse(Play.Text("UI Root/WaveInfo/HeartText")) < 20);
		Assert.Equal("WAVE   2/8", Play.Text("UI Root/WaveInfo/WaveText"));

		// one that stands idle past the end of the last segment (pushed there in a fight) walks back to it and leaks
		MapPath lane = GameManager.instance.GetMap().GetPath(0);
		// The grunt is placed 3 in x and -1 in z off point 11, past the end of the last segment.
		// Path index 10 and IDLE status reproduce an enemy pushed there during a fight.
		Enemy past = Play.Spawn(player, "Grunt", lane.points[11] + new Vector3(3, 0, -1), false);
		past.SetPathIndex(10);
		past.SetStatus(Unit.IDLE);
		int hearts = int.Parse(Play.Text("UI Root/WaveInfo/HeartText"));
		player.Do("wait 2");
		// Unity's overloaded == makes a destroyed object compare equal to null, so this checks
		// that the grunt was removed after walking back and leaking.
		Assert.True(past == null);
		// The leak costs exactly one heart, for example 17 before and 16 after.
		Assert.Equal(hearts - 1, int.Parse(Play.Text("UI Root/WaveInfo/HeartText")));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ABuiltTowerShootsEnemiesForTheirBounty()
	{
		Player player = Play.Level1(0);
		player.Do("tap -36 24");
		// The text that wait returns lists the open build board, so each tower's cost can be
		// matched in it.
		string board = player.Do("wait 0.5");
		Assert.Contains("BuildBoard/Ranged/cost: \"70\"", board);
		Assert.Contains("BuildBoard/Barrack/cost: \"70\"", board);
		Assert.Contains("BuildBoard/Artillery/cost: \"100\"", board);
		Assert.Contains("BuildBoard/Energy/cost: \"90\"", board);

		player.Do("click UI Root/IngameBoards/BuildBoard/Ranged");
		player.Do("click UI Root/IngameBoards/BuildBoard/Ranged");
		// 430 plus the Ranged cost of 70 is the starting gold, so the two clicks bought one tower,
		// not two.
		Assert.Equal(430, Play.Gold());
		Assert.NotNull(Player.Find("UI Root/BuildBarGroup/BuildBar(Clone)"));
		// The wait is the build time plus half a second of margin, after which the finished
		// LMGTurret stands under the tapped slot.
		player.Do("wait " + (Building.BUILD_TIME + 0.5f));
		Tower tower = Player.Find("BuildingGroup/EmptySlot/LMGTurret").GetComponent<Tower>();

		Play.CallWave(player, "Lane0");
		player.Do("wait 30");
		// After 30 s of the first wave the tower has killed at least one enemy and its bounties
		// have raised the gold above 430.
		Assert.True(GameManager.instance.achievementData.enemiesCount > 0);
		Assert.True(Play.Gold() > 430);

		// lethal hits in one frame pay the bounty and the tower's gold once, and leave no health bar
		Enemy grunt = Play.Spawn(player, "Grunt", new Vector3(-10, 0, 39));
		int gold = Play.Gold(), kills = GameManager.instance.achievementData.enemiesCount;
		int bars = GameManager.instance.healthBarGroup.childCount;
		// A nonzero bonus makes any second payment of the tower's gold show up in the total.
		tower.bonusGold = 1;
		// The 1000 damage is lethal, so the two tower hits that follow land on an already dead
		// grunt within the same frame.
		grunt.OnAttacked(1000);
		grunt.OnAttacked(tower);
		grunt.OnAttacked(tower);
		// The health bar count is checked before any wait, so no bar may be left behind by the
		// hits on the dead grunt.
		Assert.Equal(bars, GameManager.instance.healthBarGroup.childCount);
		player.Do("wait 0.1");
		// The bounty is added once: a second payout from the repeated lethal hits would raise the
		// gold further and fail here.
		Assert.Equal(gold + grunt.GetBounty(), Play.Gold());
		Assert.Equal(kills + 1, GameManager.instance.achievementData.enemiesCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ATowerDearerThanTheGoldIsRefused()
	{
		Player player = Play.Level1(0);
		// each new tower stands next to one already built, along the slot grid
		string[] slots = { "-36 24", "-20 25", "6 25", "4 -5", "-20 -4", "-52 -26", "-10 -34" };
		foreach(string slot in slots) {
			Play.Build(player, "tap " + slot, "Ranged");
			player.Do("wait " + (Building.BUILD_TIME + 0.5f));
		}
		Assert.Equal(10, Play.Gold());
		// The eighth tower would cost 70 with only 10 gold left, so the gold is unchanged and
		// seven towers stand.
		Play.Build(player, "tap 22 -35", "Ranged");
		player.Do("wait " + (Building.BUILD_TIME + 0.5f));
		Assert.Equal(10, Play.Gold());
		Assert.Equal(7, GameManager.instance.buildingGroup.GetComponentsInChildren<Tower>().Length);
	}

	// kills what comes until the result board shows
	static void ClearWaves(Player player)
	{
		// At most 400 rounds of about one game second each, so a level that never ends fails the
		// asserts instead of looping forever.
		for(int i = 0; i < 400 && !GameManager.instance.resultBoard.gameObject.activeSelf; i++) {
			Kill(player);
		}
	}

	// kills what is on the lanes, then a second passes
	static void Kill(Player player)
	{
		foreach(Enemy enemy in Play.Enemies()) {
			if(enemy.gameManager != null) {
				// The damage is far above any enemy's health, so each hit is lethal.
				enemy.OnAttacked(100000);
			}
		}
		player.Do("wait 1");
		// Closing the board lets the next wait move the game on; while paused, the waves would not
		// advance.
		CloseBoard(player);
	}

	// the new-skill and new-enemy boards pause the game until closed
	static void CloseBoard(Player player)
	{
		if(Player.Find("UI Root/NewEnemyBoard").activeSelf) {
			player.Do("wait 0.5");
			player.Do("click UI Root/NewEnemyBoard/CloseButton");
		}
	}

	[Fact]
	public void ClearingTheLastWaveWinsThreeStarsAndOpensMapTwo()
	{
		Player player = Play.Level1(0);
		// The folder is kept so that the restarted host reads the save written by this win.
		string dir = Engine.PersistentDataPath;
		Play.CallWave(player, "Lane0");
		ClearWaves(player);
		ResultBoard result = GameManager.instance.resultBoard;
		Assert.True(result.win);
		// No enemy leaked, so all 20 hearts remain and the win earns 3 stars.
		Assert.Equal(3, result.star);
		Assert.Equal("result_text_victory", result.resultText.spriteName);
		Assert.True(GameManager.instance.score > 0);
		Assert.Equal(3, MapSelect.gameData.maps[0].star);

		// Resetting the engine and clearing gameData make the menu load the saved data from the
		// kept folder, so the unlocked map 2 must come from the save.
		Engine.Reset();
		Engine.PersistentDataPath = dir;
		MapSelect.gameData = null;
		new Player("menu");
		Assert.True(MapSelect.gameData.maps[1].enabled);
		Assert.True(Player.Find("UI Root/MapButtons/2").GetComponent<UIImageButton>().enabled);
	}

	[Fact]
	public void DestroyingThePortalOfTheLastGroupStillWinsOnceTheRestIsCleared()
	{
		// the last wave's last group comes through lane 1's portal; the waves 4 s apart
		Player player = Play.Level1(0, level => {
			// Waves are started 4 s apart in the order GetComponentsInChildren returns them (0, 4,
			// 8, and so on), so all eight come within a short run.
			int n = 0;
			foreach(WaveConfig w in level.GetComponentsInChildren<WaveConfig>()) {
				w.startTime = 4 * n++;
			}
			level.FindChild("WaveManager/Wave8/G4").GetComponent<GroupConfig>().laneId = 1;
		});
		Play.CallWave(player, "Lane0");
		// Killing continues until the counter shows the last wave, for at most 60 rounds.
		for(int i = 0; i < 60 && Play.Text("UI Root/WaveInfo/WaveText") != "WAVE   8/8"; i++) {
			Kill(player);
		}
		// Twelve more rounds give the last wave's groups time to come out, including the group on
		// lane 1 that opens the portal.
		for(int i = 0; i < 12; i++) {
			Kill(player);
		}
		// The portal is destroyed before the rest is cleared, and the level must still reach a
		// win.
		Player.Find("Portal(Clone)").GetComponent<Portal>().OnAttacked(1000);
		ClearWaves(player);
		Assert.True(GameManager.instance.resultBoard.gameObject.activeSelf);
		Assert.True(GameManager.instance.resultBoard.win);
	}

	[Theory]
	[InlineData(10, 2)]
	[InlineData(9, 1)]
	public void StarsGoByTheHeartsLeft(int hearts, int stars)
	{
		Player player = Play.Level1(0);
		Play.CallWave(player, "Lane0");
		player.Do("wait 1");
		// Each call removes the first enemy as a leak. With 10 hearts, 10 leaks give 2 stars; with
		// 9 hearts, 11 leaks give 1 star.
		for(int lost = 20 - hearts; lost > 0; lost--) {
			GameManager.instance.OnLostEnemy(Play.Enemies()[0]);
		}
		ClearWaves(player);
		Assert.Equal(stars, GameManager.instance.resultBoard.star);
	}

	[Fact]
	public void LettingTheEnemiesThroughLosesAndTheButtonsReplayOrGoToTheMenu()
	{
		Player player = Play.Level1(0);
		Play.CallWave(player, "Lane0");
		// Nothing is built, so the enemies leak until the hearts reach 0. The waits come in 10 s
		// steps, at most 40 of them, and any pausing board is closed.
		for(int i = 0; i < 40 && !GameManager.instance.resultBoard.gameObject.activeSelf; i++) {
			player.Do("wait 10");
			CloseBoard(player);
		}
		Assert.Equal("0", Play.Text("UI Root/WaveInfo/HeartText"));
		Assert.False(GameManager.instance.resultBoard.win);
		Assert.Equal("result_text_defeat", GameManager.instance.resultBoard.resultText.spriteName);

		// Replay starts the level over with the counter at wave 0 of 8 and 20 hearts.
		player.Do("click UI Root/ResultBoard/ReplayButton");
		player.Do("wait 2");
		Assert.Equal("WAVE   0/8", Play.Text("UI Root/WaveInfo/WaveText"));
		Assert.Equal("20", Play.Text("UI Root/WaveInfo/HeartText"));

		// A loss board is shown in the replayed level so that its Next button can be pressed; it
		// leads back to the menu with its map buttons.
		GameManager.instance.ShowResultBoard(false);
		player.Do("wait 0.1");
		player.Do("click UI Root/ResultBoard/NextButton");
		player.Do("wait 2");
		Assert.NotNull(Player.Find("UI Root/MapButtons/1"));
	}
}
