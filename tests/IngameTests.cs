/*
 * checks the defence scene's interface on level 1: info panels, health and build bars, the
 * early-call bonus, heroic mode's new-tower boards, achievements, pause, quit, restart and the
 * camera. Each test calls Level, which starts a new engine and scene in the given mode and clears
 * the startup changes. Towers go up through Build on named slots. The private
 * GameManager.CreateEnemy and the public achievement hooks are reached by reflection to make
 * enemies and events on demand. Results are read from the text each Player command returns.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class IngameTests
{
	static GameManager Game => GameManager.instance;
	static GameObject UI(string path) => Player.Find("UI Root/" + path);
	/// <summary>
	/// slot 1 has the plain name and later slots a "#n" suffix, so Slot(3) is
	/// "BuildingGroup/EmptySlot#3".
	/// </summary>
	static string Slot(int n) => "BuildingGroup/EmptySlot" + (n > 1 ? "#" + n : "");

	// level 1 of the defence scene in that mode, the campaign's instruction skipped
	static Player Level(int mode = MapSelect.CAMPAIGN)
	{
		Play.NewEngine();
		MapSelect.mode = mode;
		Player p = new Player("defence");
		p.Do("wait 0.5");
		if(mode == MapSelect.CAMPAIGN) {
			p.Do("click UI Root/Instruction/SkipButton");
		}
		// reads off the changes so far, so the caller's next command reports only its own.
		p.Changes();
		return p;
	}

	// builds on that slot and waits the build out (wait 0: the build bar is still up)
	static string Build(Player p, int slot, string type, float wait = 1.2f)
	{
		// the default 1.2 seconds outlast the build bar, which is gone 1.1 seconds in.
		return Play.Build(p, "click " + Slot(slot), type) + (wait > 0 ? p.Do("wait " + wait) : "");
	}

	// where a HealthBar or BuildBar puts itself for a world point (UIRoot's 640 rows)
	static Vector3 OnScreen(Vector3 world)
	{
		// screen rows are scaled to the 640 UI rows and raised by 10: on a 960-row screen, a point
		// at (300, 480) lands at (200, 330).
		Vector3 s = Camera.main.WorldToScreenPoint(world) * 640f / Screen.height;
		return new Vector3(s.x, s.y + 10, 0);
	}

	[Fact]
	public void SelectingATowerOrTheHeroShowsItsInfoAndABackgroundTapClearsIt()
	{
		Player p = Level();
		Build(p, 3, "Ranged");
		string shown = p.Do("click " + Slot(3) + "/LMGTurret");
		Assert.Contains("ObjectInfo/TowerInfo/Name: \"Light Gun Turret\"", shown);
		Assert.Contains("ObjectInfo/TowerInfo/Icon [ranged_1]", shown);
		int range = UnitConfig.GetTowerRange("LMGTurret");
		Assert.Contains("ObjectInfo/TowerInfo/Range: \"" + range + "\"", shown);
		GameObject ring = Player.Find("SelectRing");
		Assert.True(ring.activeSelf);
		Assert.Equal(range / Building.RANGE_RATE * 100, ring.transform.localScale.x, 3);
		p.Do("tap -10 -10");
		// the ring turns off at the tap, but the panel's removal only shows after a second.
		Assert.Contains("- UI Root/ObjectInfo/TowerInfo/Name", p.Do("wait 1"));
		Assert.False(ring.activeSelf);

		shown = p.Do("click Assault");
		Assert.Contains("ObjectInfo/UnitInfo/Name: \"Assault\"", shown);
		int health = Player.Find("Assault").GetComponent<Hero>().GetHealthMax();
		Assert.Contains("ObjectInfo/UnitInfo/Health: \"" + health + "/" + health + "\"", shown);
		Assert.DoesNotContain("UnitInfo/Life", shown);
		GameObject circle = Player.Find("SelectUnitCircle");
		Assert.True(circle.activeSelf);
		Assert.True(Vector3.Distance(Player.Find("Assault").transform.position + Vector3.up, circle.transform.position) < 0.5f);
		p.Do("tap -10 -10");
		Assert.False(circle.activeSelf);
		p.Do("wait 1");
		Assert.False(UI("ObjectInfo").activeSelf);
	}

	[Fact]
	public void ABarrackACitadelAndAnEnemyEachFillTheirOwnPanel()
	{
		Player p = Level();
		Build(p, 3, "Barrack");
		string shown = p.Do("click " + Slot(3) + "/Bunker");
		Assert.Contains("BarrackInfo/Icon [barrack_1]", shown);
		// the health shown is that of the barrack's unit type, and Reborn is the barrack's
		// respawn.
		Assert.Contains("BarrackInfo/Health: \"" + UnitConfig.GetUnitHealth(UnitConfig.GetBarrackUnit("Bunker")) + "\"", shown);
		Assert.Contains("BarrackInfo/Reborn: \"" + UnitConfig.GetBarrackRespawn("Bunker") + "\"", shown);
		Assert.False(UI("ObjectInfo/TowerInfo").activeSelf || UI("ObjectInfo/UnitInfo").activeSelf);

		p.Do("tap -10 -10");
		Game.CreateCitadel(Player.Find(Slot(2)).GetComponent<EmptySlot>().slot);
		p.Do("wait 0.1");
		shown = p.Do("click " + Slot(2) + "/Citadel");
		Assert.Contains("BarrackInfo/Name: \"Citadel\"", shown);
		Assert.Contains("BarrackInfo/Icon [citadel]", shown);
		// a Citadel made straight through GameManager shows an empty Reborn.
		Assert.Contains("BarrackInfo/Reborn: \"\"", shown);

		p.Do("tap -10 -10");
		Play.CallWave(p);
		Transform enemies = Player.Find("EnemyGroup").transform;
		int seen = -1;
		// up to 60 half-second steps look for an enemy that is visible through the fog of war and
		// has its Grunt child active; seen keeps that enemy's child index.
		for(int i = 0; i < 60 && seen < 0; i++) {
			p.Do("wait 0.5");
			for(int k = 0; k < enemies.childCount && seen < 0; k++) {
				Transform enemy = enemies.GetChild(k);
				seen = Game.fow.IsVisible(enemy.position) && enemy.FindChild("Grunt").gameObject.activeSelf ? k : -1;
			}
		}
		shown = p.Do("click EnemyGroup/Grunt" + (seen > 0 ? "#" + (seen + 1) : ""));
		Assert.Contains("UnitInfo/Name: \"Grunt\"", shown);
		Assert.Contains("UnitInfo/Life: \"1\"", shown);
		Assert.False(UI("ObjectInfo/BarrackInfo").activeSelf);
		Color circle = Player.Find("SelectUnitCircle").GetComponent<MeshRenderer>().material.color;
		Assert.True(circle.r > 0 && circle.g == 0);
	}

	[Fact]
	public void AnEnemyClickedInTheFrameItAppearsIsStartedFirst()
	{
		Player p = Level();
		// CreateEnemy is private, so reflection calls it; the click comes in the same frame,
		// before any wait, and must log no errors.
		typeof(GameManager).GetMethod("CreateEnemy", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Game, new object[] { "Grunt", 0 });
		p.Do("click EnemyGroup/Grunt");
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheInfoShortensThousandsMarksResistAndMagicAndClosesWhenItsUnitIsGone()
	{
		Player p = Level();
		Assert.Contains("TowerInfo/DamageIcon [ic_magic]", Build(p, 3, "Energy") + p.Do("click " + Slot(3) + "/LaserTurret"));
		p.Do("tap -10 -10");
		typeof(GameManager).GetMethod("CreateEnemy", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Game, new object[] { "Kraken", 0 });
		p.Do("wait 0.1");
		Enemy kraken = Player.Find("EnemyGroup").GetComponentInChildren<Enemy>();
		kraken.BlinkTo(Player.Find("Assault").transform.position);
		p.Do("wait 0.1");
		Game.SetSelectedUnit(kraken);
		string shown = p.Do("wait 0.1");
		// health is shown in whole thousands: a max of 12500 gives "12k" by integer division.
		string k = kraken.GetHealthMax() / 1000 + "k";
		Assert.Contains("UnitInfo/Health: \"" + k + "/" + k + "\"", shown);
		Assert.Contains("UnitInfo/ArmorIcon [ic_resist]", shown);
		Assert.Contains("UnitInfo/Armor: \"" + kraken.GetResist() + "\"", shown);
		kraken.Killed();
		p.Do("wait 3");
		Assert.False(UI("ObjectInfo").activeSelf);
	}

	[Fact]
	public void HealthBarsFollowThePortalAndUnitsAndShowTheirHealth()
	{
		Player p = Level();
		Portal portal = Player.Find("Portal(Clone)").GetComponent<Portal>();
		HealthBar bar = UI("HealthBarGroup").GetComponentInChildren<HealthBar>();
		// the bar sits at the screen point 10 units above the portal and keeps that place when the
		// camera is dragged.
		Assert.Equal(OnScreen(portal.transform.position + new Vector3(0, 10, 0)), bar.transform.localPosition);
		p.Do("drag 0 0 10 0");
		Assert.Equal(OnScreen(portal.transform.position + new Vector3(0, 10, 0)), bar.transform.localPosition);
		portal.OnAttacked(60);
		// 60 damage leaves 0.4 of the bar, so the portal holds 100; the bar is yellow at 40 and
		// red at 10, after 30 more.
		Assert.Equal(0.4f, bar.bar.fillAmount, 3);
		Assert.Equal(Color.yellow, bar.bar.color);
		portal.OnAttacked(30);
		Assert.Equal(Color.red, bar.bar.color);

		Play.CallWave(p);
		p.Do("wait 1");
		Enemy grunt = Player.Find("EnemyGroup").GetComponentInChildren<Enemy>();
		grunt.OnAttacked(12);
		p.Do("wait 0.1");
		HealthBar[] bars = UI("HealthBarGroup").GetComponentsInChildren<HealthBar>(true);
		// the grunt's bar is the newest, last in the group with inactive ones included; 12 damage
		// leaves 0.8, so a grunt holds 60 and its bar stays green.
		HealthBar unitBar = bars[bars.Length - 1];
		Assert.Equal(0.8f, unitBar.bar.fillAmount, 3);
		Assert.Equal(Color.green, unitBar.bar.color);
		for(int i = 0; i < 2; i++) {
			// checked twice, a second apart, while the grunt walks: the bar stays within 3 of the
			// point 3 units above it.
			Assert.True(Vector3.Distance(OnScreen(grunt.transform.position + new Vector3(0, 3, 0)), unitBar.transform.localPosition) < 3);
			p.Do("wait 1");
		}
	}

	[Fact]
	public void AnEarlyCallPaysAGoldBonusAndBuildBarsCountDown()
	{
		Player p = Level();
		Play.CallWave(p);
		Assert.Null(UI("HealthBarGroup").GetComponentInChildren<GoldIncome>());
		// once the incoming group shows, the next wave can be called early; the bonus then shown
		// is added to gold and counted once.
		Play.WaitFor(p, () => UI("IncommingGroup").activeSelf, 30);
		int gold = Play.Gold();
		Play.CallWave(p);
		GoldIncome income = UI("HealthBarGroup").GetComponentInChildren<GoldIncome>();
		int bonus = int.Parse(income.label.text);
		Assert.True(bonus > 0);
		Assert.Equal(gold + bonus, Play.Gold());
		Assert.Equal(1, Game.achievementData.incommingCount);
		p.Do("wait 1.1");
		// == is Unity's own comparison and is true for the destroyed popup, which Assert.Null
		// would not see.
		Assert.True(income == null);

		Assert.Contains("BuildBarGroup/BuildBar(Clone)/Bar [build_bar 0.03]", Build(p, 3, "Ranged", 0));
		Assert.Equal(OnScreen(Player.Find(Slot(3)).transform.position), UI("BuildBarGroup/BuildBar(Clone)").transform.localPosition);
		// the bar starts at 0.03 and gains 0.5 in half a second, so a build takes about a second.
		Assert.Contains("BuildBar(Clone)/Bar [build_bar 0.53]", p.Do("wait 0.5"));
		Assert.Contains("- UI Root/BuildBarGroup/BuildBar(Clone)/Bar", p.Do("wait 0.6"));
	}

	[Fact]
	public void HeroicShowsEachNewTowerLevelOnceAndPausesUntilClosed()
	{
		Play.NewEngine();
		MapSelect.mode = MapSelect.HEROIC;
		Player p = new Player("defence");
		// the four boards come one a second, in this order, each for level 5; time stands at 0
		// until the board's close button is pressed.
		foreach(string icon in new[] { "barrack_5_large", "ranged_5_large", "artillery_5_large", "energy_5_large" }) {
			Assert.Contains("NewEnemyBoard/Icon [" + icon + "]", p.Do("wait 1"));
			Assert.Equal(0, Time.timeScale);
			p.Do("click UI Root/NewEnemyBoard/CloseButton");
			Assert.Equal(1, Time.timeScale);
		}
		Assert.Equal("Tesla Port", Play.Text("UI Root/NewEnemyBoard/Name"));
		p.Do("wait 1");
		Assert.False(UI("NewEnemyBoard").activeSelf);
		Assert.Equal(new[] { 5, 5, 5, 5 }, MapSelect.gameData.encyclopedia.towers);

		MapSelect.gameData = GameData.Load();
		// the saved data is loaded back and only the third tower is lowered to 3, so the Rail Gun
		// board is the only one that comes up.
		MapSelect.gameData.encyclopedia.towers[2] = 3;
		p = new Player("defence");
		Assert.Contains("NewEnemyBoard/Name: \"Rail Gun\"", p.Do("wait 0.5"));
		p.Do("click UI Root/NewEnemyBoard/CloseButton");
		p.Do("wait 3");
		Assert.False(UI("NewEnemyBoard").activeSelf);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void TheFirstTowerShowsItsAchievementWhichIsSavedOnQuit()
	{
		Player p = Level();
		string shown = Build(p, 3, "Ranged");
		Assert.Contains("Achievement/Name: \"Groundbreaker\"", shown);
		Assert.Contains("Achievement/Icon [3]", shown);
		Assert.Contains("- UI Root/Achievement/Name", p.Do("wait 3"));
		p.Do("key escape");
		// OK on the quit popup sets QuitRequested; the achievement and tower count are then read
		// back from the save after Quit and Reset.
		p.Do("click UI Root/QuitPopup/OkButton");
		Assert.True(Engine.QuitRequested);
		Engine.Quit();
		Engine.Reset();
		AchievementData saved = GameData.Load().achievement;
		Assert.True(saved.completed[AchievementData.CONSTRUCTION]);
		Assert.Equal(1, saved.towerCount);
	}

	[Fact]
	public void EachCounterCompletesItsAchievementAtItsValueOnce()
	{
		Player p = Level();
		Play.CallWave(p);
		GameObject popup = UI("Achievement");
		(string, int)[] counters = {
			("OnAllyRegen", AchievementData.DIE_HARD), ("OnSpawnAllyUnit", AchievementData.G_I_JOE),
			("OnAllyUnitDie", AchievementData.CANNON_FODDER), ("OnSniperHeadShot", AchievementData.HEAD_SHOT),
			("OnEntrapEnemies", AchievementData.ENTANGLED), ("OnUseDeathRay", AchievementData.DUST_TO_DUST),
			("OnUnitDieByAmmo", AchievementData.TOXICITY), ("OnTeleportEnemies", AchievementData.BEAM_ME_UP_SCOTTY),
			("OnUseEMP", AchievementData.SHEPHERED), ("OnProductOAM", AchievementData.ELEMENTALIST),
			("OnUseHighAim", AchievementData.AXE_RAIN), ("OnShinobiKillEnemy", AchievementData.ENTERTAINED),
			("OnUseRepair", AchievementData.MEDIC), ("OnUseSplash", AchievementData.HOLY_CHORUS),
			("OnUseRocket", AchievementData.ROCKETEER), ("OnUseCluster", AchievementData.CLUSTERED),
			("OnHeroUpgradeLevel", AchievementData.CHAMPION_OF_LINIREA), ("OnHeroUpgradeLevel", AchievementData.LEGEND_OF_LINIREA) };
		foreach((string call, int id) in counters) {
			MethodInfo method = typeof(GameManager).GetMethod(call);
			ParameterInfo[] args = method.GetParameters();
			int value = UnitConfig.achievementValue[id];
			// each hook runs once past its target: for a target of 3, calls 1 and 2 leave the
			// achievement open, call 3 completes it and shows the popup, and call 4 keeps it
			// completed with no new popup.
			for(int i = 1; i <= value + 1; i++) {
				// the popup is hidden before each call, so showing it a second time would be
				// caught.
				popup.SetActive(false);
				// a hook without parameters gets no arguments, and a parameter that is not an int
				// gets null; an int parameter gets the call count for OnHeroUpgradeLevel and 1 for
				// every other hook.
				method.Invoke(Game, args.Length == 0 ? null : new object[] { args[0].ParameterType != typeof(int) ? null : call == "OnHeroUpgradeLevel" ? i : 1 });
				Assert.True(Game.achievementData.completed[id] == i >= value, call + " " + i);
				Assert.True(popup.activeSelf == (i == value), call + " " + i);
			}
			Assert.Equal(UnitConfig.GetAchievementName(id), Play.Text("UI Root/Achievement/Name"));
		}
	}

	[Fact]
	public void SellsCountAnewEachBattleTowardsTheirAchievement()
	{
		Player p = Level();
		// a count of 4 set before the sales does not bring the achievement forward: it appears on
		// the fifth sale here, not the first.
		AchievementData.sellTowerMatchCount = 4;
		Play.CallWave(p);
		Game.GetBonusGold(1000);
		Build(p, 3, "Ranged");
		for(int i = 1; i <= 5; i++) {
			Build(p, 2, "Ranged");
			p.Do("click " + Slot(2) + "/LMGTurret");
			p.Do("click UI Root/IngameBoards/UpgradeBoard/SellButton");
			// the achievement shows in the second click's output, so that click makes the sale.
			Assert.Equal(i == 5, p.Do("click UI Root/IngameBoards/UpgradeBoard/SellButton").Contains("Achievement/Name: \"Second Thoughts\""));
		}
	}

	[Fact]
	public void KillsCompleteTheKillAndBossAchievements()
	{
		Player p = Level();
		MethodInfo create = typeof(GameManager).GetMethod("CreateEnemy", BindingFlags.NonPublic | BindingFlags.Instance);
		create.Invoke(Game, new object[] { "Grunt", 0 });
		create.Invoke(Game, new object[] { "Destroyer", 0 });
		p.Do("wait 0.1");
		Enemy[] enemies = Player.Find("EnemyGroup").GetComponentsInChildren<Enemy>();
		// the enemies are taken in creation order: the grunt's death completes First Kill, and the
		// Destroyer's death completes Scrap Metal and counts as a boss.
		enemies[0].Killed();
		Assert.Equal("First Kill", Play.Text("UI Root/Achievement/Name"));
		enemies[1].Killed();
		Assert.Equal("Scrap Metal", Play.Text("UI Root/Achievement/Name"));
		Assert.Equal(2, Game.achievementData.enemiesCount);
		Assert.Equal(1, Game.achievementData.bossCount);
		Assert.True(Game.achievementData.completed[AchievementData.NUTS_AND_BOLTS]);
	}

	[Fact]
	public void PauseStopsTimeUntilResumedAndTheQuitPopupCancelsOrQuits()
	{
		Player p = Level();
		Assert.Contains("MenuIngame/ResumeButton: \"Resume\"", p.Do("click UI Root/PauseButton"));
		float time = Time.time;
		p.Do("wait 1");
		Assert.Equal(time, Time.time);
		p.Do("click UI Root/MenuIngame/ResumeButton");
		Assert.False(UI("MenuIngame").activeSelf);
		Assert.Equal(1, Time.timeScale);

		// escape opens the quit popup and stops time until Cancel is pressed; only OK sets
		// QuitRequested.
		Assert.Contains("QuitPopup/CancelButton: \"Cancel\"", p.Do("key escape"));
		Assert.Equal(0, Time.timeScale);
		p.Do("click UI Root/QuitPopup/CancelButton");
		Assert.False(UI("QuitPopup").activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.False(Engine.QuitRequested);
		p.Do("key escape");
		p.Do("click UI Root/QuitPopup/OkButton");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void ThePauseMenuRestartsTheLevelOrGoesBackToTheMenu()
	{
		Player p = Level();
		Build(p, 3, "Ranged");
		p.Do("click UI Root/PauseButton");
		p.Do("click UI Root/MenuIngame/RestartButton");
		p.Do("wait 1");
		// restart brings gold back to 500, even though a tower was bought, and shows the
		// instruction again.
		Assert.Equal("500", Play.Text("UI Root/WaveInfo/GoldText"));
		Assert.True(UI("Instruction").activeSelf);
		p.Do("click UI Root/Instruction/SkipButton");
		p.Do("click UI Root/PauseButton");
		p.Do("click UI Root/MenuIngame/MenuButton");
		Assert.Contains("UI Root/MapButtons/1 [map_open]", p.Do("wait 1"));
	}

	[Fact]
	public void TheCameraPansAndZoomsWithinItsBoundsAndTheFpsCounterShowsTheBattle()
	{
		Player p = Level();
		Transform cam = Camera.main.transform;
		p.Do("drag 0 0 5 5");
		Assert.InRange(cam.position.x, -5.5f, -4f);
		Assert.InRange(cam.position.z, -56f, -54f);
		p.Do("drag 0 0 300 0");
		Ray left = Camera.main.ScreenPointToRay(new Vector3(0, Screen.height / 2, 0));
		// this is where the ray from the screen's left edge meets the plane y = -0.5, with t =
		// (-0.5 - origin.y) / direction.y and x = origin.x + direction.x * t; after a 300-pixel
		// drag it sits at the bound -100.
		Assert.Equal(-100, left.origin.x + left.direction.x * (-0.5f - left.origin.y) / left.direction.y, 1);

		p.Do("scroll 1");
		Assert.Equal(163, cam.position.y, 2);
		p.Do("scroll 100");
		// zooming stops at height 120 however far it scrolls in, and at 183 scrolling out.
		Assert.Equal(120, cam.position.y, 2);
		p.Do("scroll -100");
		Assert.Equal(183, cam.position.y, 2);

		Play.CallWave(p);
		p.Do("wait 3");
		// three seconds into the wave the counter shows 30 FPS and a time of 2 or 3; the doubled
		// escape in the pattern matches a backslash followed by n, which is how the line break
		// appears in the shown text.
		Assert.Matches("FPSCounter: \"Count: \\d+ FPS: 30\\\\nTime: [23]\"", p.Do("show FPSCounter"));
	}
}
