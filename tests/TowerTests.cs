/*
 * builds, upgrades, branches and sells buildings on level 1 through the build, upgrade,
 * special-skill and citadel boards, and checks gold, the slot grid, targeting, soldiers, rally
 * points, special skills and the tech tree. Start picks the mode, lets edit change that mode's
 * level asset before the scene is built, and skips the instruction in the campaign. Build,
 * Upgraded and Twice drive the boards, while At and Path find a building by the number of its slot
 * under BuildingGroup. An upgrade replaces the building's object, so tests look it up again with
 * At afterwards, and most tests end by asserting that the engine logged no errors.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TowerTests
{
	const string Boards = "UI Root/IngameBoards/";
	static GameManager Game => GameManager.instance;
	static int Gold => int.Parse(GameObject.Find("GoldText").GetComponent<UILabel>().text);

	// a fresh game on level 1 in that mode; edit changes the level asset before it is built
	static Player Start(int mode, Action<Transform> edit = null)
	{
		Play.NewEngine();
		MapSelect.mode = mode;
		UnityEngine.Random.seed = 1;
		MapSelect.gameData = new GameData();
		MapSelect.gameData.encyclopedia.towers = new int[] { 5, 5, 5, 5 };
		if(edit != null) {
			// each mode has its own asset: Level1, Level1_hero or Level1_iron; the edit has to
			// come before the host is made, since that is when the scene is built from it.
			edit((Resources.Load("Levels/Level1/Level1" + (mode == MapSelect.HEROIC ? "_hero" : mode == MapSelect.IRON ? "_iron" : "")) as GameObject).transform);
		}
		Player p = new Player("defence");
		// only the campaign shows the instruction, so only there does it have to be skipped.
		if(mode == MapSelect.CAMPAIGN) {
			p.Do("wait 0.5");
			p.Do("click UI Root/Instruction/SkipButton");
		}
		p.Changes();
		return p;
	}

	static Slot SlotOf(Transform level, int n) => level.FindChild("SlotManager/Slot" + n).GetComponent<Slot>();
	static void Wave(Transform level, string unit, int count, float delay)
	{
		// the first group of the first wave under WaveManager gets the unit, count and delay, so a
		// test chooses what it fights.
		GroupConfig group = level.FindChild("WaveManager").GetChild(0).GetChild(0).GetComponent<GroupConfig>();
		group.unitName = unit;
		group.unitCount = count;
		group.delay = delay;
	}
	/// <summary>
	/// slot 1 has no suffix and every other slot is "#n": slot 5 gives "BuildingGroup/EmptySlot#5".
	/// </summary>
	static string SlotPath(int n) => "BuildingGroup/EmptySlot" + (n > 1 ? "#" + n : "");
	/// <summary>
	/// the first Building under the slot other than the EmptySlot itself; null while nothing has
	/// been built there or before construction ends.
	/// </summary>
	static Building At(int slot) => Player.Find(SlotPath(slot)).GetComponentsInChildren<Building>().FirstOrDefault(b => !(b is EmptySlot));
	/// <summary>
	/// works back from a building to its slot number: the index of its parent's slot in
	/// slotMan.slots plus 1, since SlotPath counts from 1.
	/// </summary>
	static string Path(Building b) => SlotPath(Array.IndexOf(Game.slotMan.slots, b.transform.parent.GetComponent<EmptySlot>().slot) + 1) + "/" + b.name;

	static Building Build(Player p, int slot, string type)
	{
		Play.Build(p, "click " + SlotPath(slot), type);
		// a new building shows up only after this wait; right after the second click At still
		// returns null.
		p.Do("wait 1.2");
		return At(slot);
	}

	// a building of that type on that slot, upgraded to that level with gold given for it
	static Building Upgraded(Player p, int slot, string type, int level)
	{
		Build(p, slot, type);
		// the gold keeps the upgrade from being refused for its cost, and the upgrade is done
		// through GameManager without going through the board.
		Game.GetBonusGold(100000);
		Game.SetSelectedObject(At(slot).gameObject);
		Game.UpgradeCurrentBuilding(level);
		p.Do("wait 0.1");
		// read again, since the upgraded building is a new object.
		return At(slot);
	}

	// a button of a board clicked twice (mark, then do); its name changes with its icon
	static string Twice(Player p, GameObject button)
	{
		// the path comes from the button's parent, so this works for any button placed straight
		// under a board in IngameBoards; the first click's output, which describes the marked
		// action, is what is returned.
		string path = Boards + button.transform.parent.name + "/" + button.name;
		string marked = p.Do("click " + path);
		p.Do("click " + path);
		return marked;
	}

	[Fact]
	public void EachTypeIsBuiltFromTheBuildBoardAndTheGridFreesItsNeighbours()
	{
		Player p = Start(MapSelect.CAMPAIGN);
		p.Do("click " + SlotPath(5));
		string marked = p.Do("click " + Boards + "BuildBoard/Ranged");
		Assert.Contains("Name: \"Light Gun Turret\"", marked);
		Assert.True(Game.selectRing.activeSelf);
		Assert.Null(At(5));
		p.Do("click " + Boards + "BuildBoard/Ranged");
		p.Do("wait 1.2");
		Assert.Equal("LMGTurret", At(5).name);
		// level 1 starts with 500 gold, and the light gun costs 70: 500 − 70 = 430.
		Assert.Equal(430, Gold);
		// building on slot 5 closes slot 2, and building on slot 4 opens it again.
		Assert.False(Player.Find(SlotPath(2)).collider.enabled);
		Assert.Equal("Bunker", Build(p, 4, "Barrack").name);
		Assert.True(Player.Find(SlotPath(2)).collider.enabled);
		Assert.Equal("Mortar", Build(p, 6, "Artillery").name);
		Assert.Equal("LaserTurret", Build(p, 10, "Energy").name);
		// the bunker, mortar and laser together cost 260: 430 − 260 = 170.
		Assert.Equal(170, Gold);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TowersHitWhatTheyReachAndOnlyAirTowersHitFlyers()
	{
		Player p = Start(MapSelect.CAMPAIGN, level => Wave(level, "Drone", 3, 1));
		Tower gun = (Tower) Build(p, 3, "Ranged");
		Tower laser = (Tower) Build(p, 2, "Energy");
		Play.CallWave(p);
		bool gunHitFlyer = false;
		// over 900 frames the laser must never aim at a flyer, while the gun must at some frame
		// aim at a flyer that has lost health.
		for(int i = 0; i < 900; i++) {
			Engine.Frame();
			Assert.False(laser.target != null && laser.target.IsFly());
			gunHitFlyer |= gun.target != null && gun.target.IsFly() && gun.target.GetHealth() < gun.target.GetHealthMax();
		}
		Assert.True(gunHitFlyer);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ArtilleryShellsHurtTheGroupAroundTheTarget()
	{
		Player p = Start(MapSelect.CAMPAIGN, level => Wave(level, "Grunt", 6, 0.1f));
		Build(p, 2, "Artillery");
		Play.CallWave(p);
		// the largest number of enemies hurt in any one frame; two or more means a shell's damage
		// spread around its target.
		int most = 0;
		for(int i = 0; i < 600; i++) {
			Engine.Frame();
			most = Math.Max(most, Play.Enemies().Count(e => e.GetHealth() < e.GetHealthMax()));
		}
		Assert.True(most >= 2);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void UpgradeBranchAndSellFromBothBoards()
	{
		Player p = Start(MapSelect.HEROIC);
		Build(p, 5, "Ranged");
		Building tower = Build(p, 4, "Ranged");
		// two upgrades with the upgrade button; each replaces the tower, so it is looked up again.
		for(int i = 0; i < 2; i++) {
			p.Do("click " + Path(tower));
			Twice(p, Game.upgradeBoard.upgradeButton);
			tower = At(4);
		}
		Assert.Equal("HMGTurret", tower.name);
		Assert.Equal(390, Gold);
		p.Do("click " + Path(tower));
		Assert.True(Game.upgradeBoard.highButtons.All(b => b.activeSelf));
		Assert.Contains("Sniper Tower", Twice(p, Game.upgradeBoard.highButtons[1]));
		tower = At(4);
		Assert.Equal("SniperTower", tower.name);
		Assert.Equal(4, tower.GetLevel());
		Assert.Equal(140, Gold);

		p.Do("click " + Path(tower));
		Assert.True(Game.specialSkillBoard.gameObject.activeSelf);
		// with only 140 gold the clicks buy nothing: gold and the skill's level stay the same.
		Twice(p, Game.specialSkillBoard.buttons[0]);
		Assert.Equal(140, Gold);
		Assert.Equal(0, tower.specialSkills[0].GetLevel());

		Building small = Build(p, 3, "Ranged");
		p.Do("click " + Path(small));
		Twice(p, Game.upgradeBoard.upgradeButton);
		Assert.Equal("LMGTurret", At(3).name);
		Assert.Equal(70, Gold);
		// 70 was spent on slot 3 in all (140 down to 70), and the sale gives back half: 70 + 35 =
		// 105.
		Assert.Contains("Sell this building for 35 gold.", Twice(p, Game.upgradeBoard.sellButton));
		Assert.Equal(105, Gold);
		Assert.Null(At(3));
		Assert.True(Player.Find(SlotPath(3)).collider.enabled);

		// a sale while slot 3 is being built leaves that slot closed
		Play.Build(p, "click " + SlotPath(3), "Ranged");
		p.Do("click " + Path(tower));
		Twice(p, Game.specialSkillBoard.sellButton);
		// starting the build on slot 3 left 105 − 70 = 35, and the sniper tower's sale adds 295.
		Assert.Equal(35 + 295, Gold);
		Assert.Null(At(4));
		Assert.False(Player.Find(SlotPath(3)).collider.enabled);
		p.Do("wait 1.2");
		Assert.NotNull(At(3));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ASpecialSkillIsBoughtOnItsBoardAndFiresInPlay()
	{
		Player p = Start(MapSelect.HEROIC, level => Wave(level, "Grunt", 6, 0.5f));
		Build(p, 2, "Ranged");
		Building tower = Build(p, 3, "Ranged");
		// the bonus pays for two upgrades, the branch to FlakCanon and a 150-gold special.
		Game.GetBonusGold(600);
		p.Do("click " + Path(tower));
		Twice(p, Game.upgradeBoard.upgradeButton);
		p.Do("click " + Path(At(3)));
		Twice(p, Game.upgradeBoard.upgradeButton);
		p.Do("click " + Path(At(3)));
		Twice(p, Game.upgradeBoard.highButtons[0]);
		tower = At(3);
		Assert.Equal("FlakCanon", tower.name);
		int gold = Gold;
		p.Do("click " + Path(tower));
		Assert.Contains("Homing Rocket", Twice(p, Game.specialSkillBoard.buttons[0]));
		Assert.Equal(gold - 150, Gold);
		Assert.Equal(1, tower.GetComponent<HomingRocket>().GetLevel());
		// the first checkbox on the skill's button shows that it has reached level 1.
		Assert.True(Game.specialSkillBoard.buttons[0].transform.FindChild("Checkbox1").GetComponent<UICheckbox>().isChecked);
		Play.CallWave(p);
		p.Do("wait 20");
		Assert.True(Game.achievementData.useRocketCount > 0);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void LockedTypesAndBuildingsTheLevelGives()
	{
		// slot values set on the asset make the level start with buildings: a FlakCanon of level 3
		// on slot 3 and a barrack on slot 7, both disabled until the player's first build.
		Player p = Start(MapSelect.IRON, level => { SlotOf(level, 3).ranged = 4; SlotOf(level, 7).barrack = 2; });
		Building flak = At(3), barrack = At(7);
		Assert.Equal("FlakCanon", flak.name);
		Assert.Equal(3, flak.GetLevel());
		Assert.False(flak.enabled);
		p.Do("click " + SlotPath(5));
		// the barrack type is locked on the build board in this mode.
		Assert.Contains("Name: \"Locked\"", p.Do("click " + Boards + "BuildBoard/Barrack"));
		Assert.False(barrack.enabled);
		Build(p, 5, "Ranged");
		Assert.True(flak.enabled && barrack.enabled);
		p.Do("wait 12");
		Assert.Equal(3, Game.allyGroup.GetComponentsInChildren<AllyUnit>().Count(u => u.name == "Trooper"));
		p.Do("click " + Path(flak));
		Assert.True(Game.specialSkillBoard.gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.5f, actual.ToString());
	static AllyUnit[] Allies(string name) => Game.allyGroup.GetComponentsInChildren<AllyUnit>().Where(u => u.name == name && !u.IsDied()).ToArray();

	[Fact]
	public void BarrackSoldiersHoldTheRoadDieAndComeBackAndTheRallyPointMoves()
	{
		Player p = Start(MapSelect.HEROIC, level => Wave(level, "Grunt", 2, 1));
		Barrack bunker = (Barrack) Build(p, 5, "Barrack");
		p.Do("wait 1.5");
		Assert.Equal(3, Allies("Rifleman").Length);
		p.Do("click " + Path(bunker));
		Assert.True(Game.upgradeBoard.moveButton.activeSelf);
		p.Do("click " + Boards + "UpgradeBoard/MoveButton");
		Assert.True(Game.selectRing.activeSelf);
		// the first point is taken, the spawn point moved there and the flag raised 1 above it;
		// the second point, (20, −5), is refused and the spawn point stays.
		p.Do("tap -10 -19");
		Near(new Vector3(-10, 0, -19), bunker.GetSpawnPoint());
		Near(new Vector3(-10, 1, -19), Game.moveFlag.transform.position);
		p.Do("click " + Path(bunker));
		p.Do("click " + Boards + "UpgradeBoard/MoveButton");
		p.Do("tap 20 -5");
		Near(new Vector3(-10, 0, -19), bunker.GetSpawnPoint());

		Play.CallWave(p);
		bool held = false;
		// up to 1800 frames, until a rifleman and an enemy target each other.
		for(int i = 0; i < 1800 && !held; i++) {
			Engine.Frame();
			held = Allies("Rifleman").Any(u => u.target != null && u.target.GetTarget() == u);
		}
		Assert.True(held);
		AllyUnit[] before = Allies("Rifleman");
		// 1000 damage kills one rifleman; it is gone 1 s later and replaced within 10 s more.
		before[0].OnAttacked(1000);
		p.Do("wait 1");
		Assert.Equal(2, Allies("Rifleman").Length);
		p.Do("wait 10");
		Assert.Equal(3, Allies("Rifleman").Length);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheCitadelIsFixedBuysSoldiersAndMovesItsRallyPoint()
	{
		Player p = Start(MapSelect.HEROIC, level => SlotOf(level, 4).citadel = 1);
		Build(p, 5, "Ranged");
		Citadel citadel = Player.Find(SlotPath(4)).GetComponentInChildren<Citadel>();
		int gold = Gold;
		p.Do("click " + SlotPath(4) + "/Citadel");
		// the citadel's move button stays hidden until the citadel is repaired.
		Assert.False(Game.citadelBoard.moveButton.activeSelf);
		Assert.Contains("Name: \"Repair\"", Twice(p, Game.citadelBoard.fixButton));
		Assert.True(citadel.fix);
		Assert.Equal(gold - 150, Gold);
		// after the 150-gold repair the same button buys soldiers; five more clicks yield only
		// four soldiers, at 40 gold each.
		for(int i = 0; i < 5; i++) {
			p.Do("click " + SlotPath(4) + "/Citadel");
			Twice(p, Game.citadelBoard.fixButton);
		}
		Assert.Equal(4, Allies("CitadelSolider").Length);
		Assert.Equal(gold - 150 - 4 * 40, Gold);
		p.Do("click " + SlotPath(4) + "/Citadel");
		p.Do("click " + Boards + "CitadelBoard/MoveButton");
		p.Do("tap -30 10");
		Near(new Vector3(-30, 1, 10), Game.moveFlag.transform.position);
		p.Do("wait 5");
		Assert.True(Vector3.Distance(Allies("CitadelSolider")[0].transform.position, new Vector3(-30, 0, 10)) < 6);
		Assert.Empty(Engine.Errors);
	}

	// each level-4/5 building with all its specials bought meets a wave; the skills' counters show they fired
	[Theory]
	[InlineData("Ranged", 3, "FlakCanon", "useRocketCount")]
	[InlineData("Ranged", 4, "SniperTower", "headShotCount")]
	[InlineData("Energy", 3, "IonCanon", "deathRayCount")]
	[InlineData("Energy", 4, "TeslaPort", "empCount")]
	[InlineData("Artillery", 3, "RocketPlatform", "useClusterCount entrapCount")]
	[InlineData("Artillery", 4, "RailGun", "teleportCount oamCount")]
	[InlineData("Barrack", 3, "Robotic", "healDrakeHealth useSplashCount")]
	[InlineData("Barrack", 4, "SpecialForces", "highAimCount")]
	public void EverySpecialSkillOfTheTopBuildingsTakesEffectInPlay(string type, int level, string name, string counters)
	{
		// 999 hearts keep twelve leaking brutes from ending the level; each skill is raised three
		// times to level 3, and each space-separated counter is an int field of AchievementData
		// read by reflection that has to be above 0, its name given as the failure message.
		Player p = Start(MapSelect.HEROIC, l => { l.FindChild("LevelManager").GetComponent<LevelConfig>().heart = 999; Wave(l, "Brute", 12, 2); });
		Building b = Upgraded(p, 2, type, level);
		Assert.Equal(name, b.name);
		Game.SetSelectedObject(b.gameObject);
		for(int i = 0; i < b.specialSkills.Length; i++) {
			for(int l = 0; l < 3; l++) {
				Game.UpgradeSpecialSkill(i);
			}
			Assert.Equal(3, b.specialSkills[i].GetLevel());
		}
		Play.CallWave(p);
		p.Do("wait 40");
		AchievementData a = Game.achievementData;
		foreach(string counter in counters.Split(' ')) {
			Assert.True((int) typeof(AchievementData).GetField(counter).GetValue(a) > 0, counter);
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheClusterLauncherDropsItsBombsARangeApartAlongTheLanePastACorner()
	{
		Player p = Start(MapSelect.HEROIC);
		Game.SetSelectedObject(Upgraded(p, 3, "Artillery", 3).gameObject);
		Game.UpgradeSpecialSkill(0);
		// about 3 before lane 0's corner at (20, 38): the bomb on its right is the rest of the range past the corner
		Enemy target = Play.Spawn(p, "Grunt", new Vector3(17, 0, 38.12f));
		// the large health keeps the target alive through the volleys.
		target.SetHealth(100000);
		Play.WaitFor(p, () => ((Tower) At(3)).GetTarget() == target, 5, 0.1f);
		At(3).GetComponent<ClusterLauncher>().attackTime = 0;
		var bombs = new System.Collections.Generic.List<Vector3>();
		for(int i = 0; i < 30; i++) {
			Engine.Frame();
			// bombs are root objects; the distinct target points seen over 30 frames are
			// collected, and there must be three.
			foreach(ClusterLaucherBomb bomb in Engine.Roots().Select(r => r.GetComponent<ClusterLaucherBomb>()).Where(b => b != null)) {
				if(!bombs.Contains(bomb.targetPostion)) {
					bombs.Add(bomb.targetPostion);
				}
			}
		}
		Assert.Equal(3, bombs.Count);
		Vector3 corner = new Vector3(20, 0, 38);
		// bombs[0] is the first one seen; of the other two, the one nearest the corner is taken as
		// the bomb past it, and it has to lie 7 minus the first bomb's distance to the corner
		// along the lane toward (34, 26): with the first 3 before the corner, it lies 4 past it.
		Vector3 right = bombs.Skip(1).OrderBy(b => Vector3.Distance(b, corner)).First();
		Near(corner + (new Vector3(34, 0, 26) - corner).normalized * (7 - Vector3.Distance(bombs[0], corner)), right);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CampaignLocksUpgradesAndTheTechTreeAddsRangeAndCutsCosts()
	{
		Play.NewEngine();
		MapSelect.gameData = new GameData();
		// with ranged at tech level 2 the gun costs 63 instead of 70 and has a range of 28 + 2;
		// with barrack at level 4 the bunker costs 63, respawns in 10 − 2 and gives riflemen 60
		// health.
		MapSelect.gameData.upgrades[UnitConfig.GetTechIdByName("ranged")] = 2;
		MapSelect.gameData.upgrades[UnitConfig.GetTechIdByName("barrack")] = 4;
		Player p = new Player("defence");
		p.Do("wait 0.5");
		p.Do("click UI Root/Instruction/SkipButton");
		p.Do("click " + SlotPath(5));
		Assert.Equal("63", Play.Text(Boards + "BuildBoard/Ranged/cost"));
		Building gun = Build(p, 5, "Ranged");
		Assert.Equal(500 - 63, Gold);
		Assert.Equal(28 + 2, gun.GetRange());
		Barrack bunker = (Barrack) Build(p, 4, "Barrack");
		Assert.Equal(500 - 63 - 63, Gold);
		Assert.Equal(10 - 2, bunker.GetRespawnTime());
		p.Do("wait 1.5");
		Assert.All(Allies("Rifleman"), u => Assert.Equal(60, u.GetHealthMax()));
		p.Do("click " + Path(gun));
		// the campaign swaps the upgrade button for a lock icon, and clicking it leaves the
		// building as it was.
		Assert.Equal("lock_icon", Game.upgradeBoard.upgradeButton.name);
		Assert.Contains("Name: \"Locked\"", p.Do("click " + Boards + "UpgradeBoard/lock_icon"));
		Assert.Equal("LMGTurret", At(5).name);
		// a later level that also cuts the cost, not bought yet, keeps the cut of the one bought
		((System.Collections.Generic.Dictionary<string, object>) UnitConfig.GetUpgradeConfig("ranged")[4])["buildcost"] = 20L;
		UnitConfig.UpdateUpgradeConfig();
		Assert.Equal(63, UnitConfig.GetBuildingCost("LMGTurret"));
		// a new campaign game with no tech levels brings the base cost of 70 back.
		Start(MapSelect.CAMPAIGN);
		Assert.Equal(70, UnitConfig.GetBuildingCost("LMGTurret"));
	}

	[Fact]
	public void SellingGivesBackHalfOfAllSpentAndRallyPointsStayInRangeOnTheLane()
	{
		Player p = Start(MapSelect.HEROIC);
		Barrack bunker = (Barrack) Build(p, 5, "Barrack");
		Building gun = Build(p, 4, "Ranged");
		Game.GetBonusGold(1000);
		Game.SetSelectedObject(gun.gameObject);
		Game.UpgradeCurrentBuilding(3);
		p.Do("wait 0.1");
		gun = At(4);
		Game.SetSelectedObject(gun.gameObject);
		Game.UpgradeSpecialSkill(0);
		// build, upgrade to level 3 and first special: 70 + 230 + 150 = 450, and the sale gives
		// back half, 225; afterwards slot 4 is empty and slot 8, open before, is closed.
		Assert.Equal(70 + 230 + 150, gun.GetCost());
		int gold = Gold;
		Assert.True(Player.Find(SlotPath(8)).collider.enabled);
		Game.SellCurrentBuilding();
		Assert.Equal(gold + 225, Gold);
		Assert.False(Player.Find(SlotPath(4)).GetComponent<EmptySlot>().slot.IsBuilded());
		Assert.False(Player.Find(SlotPath(8)).collider.enabled);

		Vector3 start = bunker.GetSpawnPoint();
		p.Do("click " + Path(bunker));
		p.Do("click " + Boards + "UpgradeBoard/MoveButton");
		// (40, −22) is refused and the spawn point stays; (26, −21) is moved to about 25 from the
		// bunker, with an x above 20.
		p.Do("tap 40 -22");
		Near(start, bunker.GetSpawnPoint());
		p.Do("click " + Path(bunker));
		p.Do("click " + Boards + "UpgradeBoard/MoveButton");
		p.Do("tap 26 -21");
		Assert.InRange(Vector3.Distance(bunker.transform.position, bunker.GetSpawnPoint()), 24.5f, 25.01f);
		Assert.True(bunker.GetSpawnPoint().x > 20);
	}

	[Fact]
	public void TheRailGunsOamGoesToItsMovedRallyPoint()
	{
		Player p = Start(MapSelect.HEROIC);
		Building railGun = Upgraded(p, 2, "Artillery", 4);
		p.Do("click " + Path(railGun));
		// the RailGun's second special puts one OAM on the field within 15 s; moving its rally
		// point through the special-skill board brings it to the new point within 4 s.
		Twice(p, Game.specialSkillBoard.buttons[1]);
		p.Do("wait 15");
		Assert.Single(Allies("OAM"));
		p.Do("click " + Path(railGun));
		p.Do("click " + Boards + "SpecialSkillBoard/MoveButton");
		p.Do("tap -10 39");
		Near(new Vector3(-10, 1, 39), Game.moveFlag.transform.position);
		p.Do("wait 4");
		Near(new Vector3(-10, 0, 39), Allies("OAM")[0].transform.position);
		Assert.Empty(Engine.Errors);
	}
}
