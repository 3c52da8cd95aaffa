using System.Linq;
using UnityEngine;
using Xunit;

// enemies (unit skills, status effects, flying units, bosses, the new-enemy board, fog of war)
public class EnemyTests
{
	/// <summary>
	/// Every other unit in these tests is placed at an offset from this point.
	/// </summary>
	static readonly Vector3 At = new Vector3(-10, 0, 39);

	// campaign level 1 without a hero, its instruction skipped; no wave called
	static Player Level(bool fog = false)
	{
		Player player = Play.Level1(0);
		// Only the fog tests pass true; the rest run with fog updates off.
		GameManager.instance.fow.UpdateFog = fog;
		return player;
	}

	static AllyUnit Ally(Player p, Vector3 pos)
	{
		GameObject go = Object.Instantiate(GameManager.GetPrefabs("Rifleman"), pos, Quaternion.identity) as GameObject;
		go.name = "Rifleman";
		AllyUnit a = go.GetComponent<AllyUnit>();
		a.SetSpawnPosition(pos);
		a.SetMoveRange(Unit.MOVE_RANGE);
		// It goes under allyGroup like the other soldiers, so lookups through that group find it.
		go.transform.parent = GameManager.instance.allyGroup;
		// The short wait lets the new unit run its first frames before the caller looks at it.
		p.Do("wait 0.05");
		return a;
	}

	static int Count(string name)
	{
		// Only living units with exactly this name count; dead ones still listed are left out.
		return Play.Enemies().Count(e => e.name == name && !e.IsDied());
	}

	static bool Shown(Component u, string particle)
	{
		// This throws if the unit has no child of that name. The particle's own activeSelf is the
		// state read.
		return u.transform.FindChild(particle).gameObject.activeSelf;
	}

	static bool Flying<T>() where T : Component
	{
		// Projectiles are looked for only among root objects.
		return Engine.Roots().Any(r => r.GetComponent<T>() != null);
	}

	static void Frames(System.Func<bool> until)
	{
		// It gives up after 300 frames without failing; the assertion that follows decides.
		for(int i = 0; i < 300 && !until(); i++) {
			Engine.Frame();
		}
	}

	static Tower BuildTower(Player p, string slotXZ)
	{
		Play.Build(p, "tap " + slotXZ, "Ranged");
		// Three seconds let the build finish.
		p.Do("wait 3");
		// The first tower in buildingGroup is the built one only while a single tower stands.
		return GameManager.instance.buildingGroup.GetComponentInChildren<Tower>();
	}

	[Fact]
	public void BuffProtectHealAndRunAwayWorkOnTheirUnits()
	{
		Player p = Level();
		Play.Spawn(p, "Warlord", At);
		Enemy buffed = Play.Spawn(p, "Grunt", At + new Vector3(3, 0, 0));
		Play.Spawn(p, "Warden", At + new Vector3(0, 0, -30));
		Enemy guarded = Play.Spawn(p, "Grunt", At + new Vector3(3, 0, -30));
		Play.Spawn(p, "Priest", At + new Vector3(30, 0, 0));
		Enemy healed = Play.Spawn(p, "Grunt", At + new Vector3(33, 0, 0));
		Enemy medic = Play.Spawn(p, "Medic", At + new Vector3(60, 0, 0), false);
		Enemy runner = Play.Spawn(p, "Runner", At + new Vector3(30, 0, -30));
		healed.OnAttacked(30);
		medic.OnAttacked(50);

		p.Do("wait 1.2");
		guarded.OnAttacked(20);
		Assert.Equal(60, guarded.health);
		Assert.True(guarded.GetModel().FindChild("Protect").gameObject.activeSelf);
		Assert.True(healed.health >= 31);
		p.Do("wait 3");
		guarded.OnAttacked(20);
		Assert.Equal(40, guarded.health);
		// About 4.2 s in, the Warden's Protect mark is gone again.
		Assert.False(guarded.GetModel().FindChild("Protect").gameObject.activeSelf);

		p.Do("wait 2");
		// A hit sets the Runner running at 8; about 2.3 s later it has stopped.
		runner.OnAttacked(1);
		p.Do("wait 0.1");
		Assert.Equal(8, runner.GetSpeed());
		p.Do("wait 2.2");
		Assert.Equal(0, runner.GetSpeed());

		p.Do("wait 2");
		// The Medic, hurt by 50, stands still while healing and walks at 8 again 4.5 s later.
		Assert.Equal(0, medic.GetSpeed());
		p.Do("wait 4.5");
		Assert.Equal(8, medic.GetSpeed());
		Assert.Equal(45 + 32 + 6, medic.health); // its own Heal, and the Priest's aura, which its collider enters while its centre is still just outside

		// Speed 3, armor 1 and damage 4 come from the Warlord's buff; 5 s on they are back to 0, 0
		// and 2.
		Assert.Equal(3, buffed.GetSpeed());
		Assert.Equal(1, buffed.GetArmor());
		Assert.Equal(4, buffed.damageMin);
		p.Do("wait 5");
		Assert.Equal(0, buffed.GetSpeed());
		Assert.Equal(0, buffed.GetArmor());
		Assert.Equal(2, buffed.damageMin);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HiveAndNecroBringCrawlersOnTheirLane()
	{
		Player p = Level();
		Enemy hive = Play.Spawn(p, "Hive", At);
		Enemy necro = Play.Spawn(p, "Necro", At + new Vector3(30, 0, 0), false);
		// At 5.1 s the Necro stands still with one crawler out; by 6.6 s it walks at 7 and there
		// are four.
		p.Do("wait 5.1");
		Assert.Equal(0, necro.GetSpeed());
		Assert.Equal(1, Count("Crawler"));
		p.Do("wait 1.5");
		Assert.Equal(7, necro.GetSpeed());
		Assert.Equal(4, Count("Crawler"));
		Enemy crawler = Play.Enemies().First(e => e.name == "Crawler");
		// Its crawlers take the Necro's own path object.
		Assert.Same(necro.GetPath(), crawler.GetPath());
		p.Do("wait 12");
		Assert.Equal(6, Count("Crawler"));

		// with its three crawlers alive (held still) the hive makes no more and plays no hatching sound once the last one's has ended
		Options.options = new Options();
		foreach(Enemy c in Play.Enemies()) {
			c.SetSpeed(0);
		}
		p.Do("wait 6");
		// Any AudioSource at the hive's exact position would be a hatching sound.
		Assert.DoesNotContain(Engine.Roots().SelectMany(r => r.GetComponentsInChildren<AudioSource>()), a => a.transform.position == hive.transform.position);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void RocketsBulletsExplodeFlameThrowAndPhongTomHitAllies()
	{
		Player p = Level();
		AllyUnit target = Ally(p, At + new Vector3(20, 0, -25));
		Play.Spawn(p, "Hornet", At + new Vector3(0, 0, -30));
		p.Do("wait 8.1");
		// Waits until no rocket is left flying, at most 300 frames.
		Frames(() => !Flying<Rocket>());
		Assert.True(target.health < target.GetHealthMax());

		Play.Spawn(p, "Gunner", At + new Vector3(60, 0, -30), false);
		AllyUnit shot = Ally(p, At + new Vector3(66, 0, -30));
		// Waits for a bullet to appear, then for it to land.
		Frames(() => Flying<Bullet>());
		Frames(() => !Flying<Bullet>());
		Assert.True(shot.health < shot.GetHealthMax());

		AllyUnit nearBomber = Ally(p, At + new Vector3(4, 0, 0));
		// 500 kills the Bomber at once, and its blast leaves the ally 4 away at 10 health.
		Play.Spawn(p, "Bomber", At).OnAttacked(500);
		Assert.Equal(10, nearBomber.health);

		Enemy pyro = Play.Spawn(p, "Pyro", At + new Vector3(0, 0, 30));
		Enemy stalker = Play.Spawn(p, "Stalker", At + new Vector3(40, 0, 0));
		p.Do("wait 1");
		// The allies are placed 16 ahead of the Pyro and 10 ahead of the Stalker, along the way
		// each faces after one second.
		AllyUnit burnt = Ally(p, pyro.transform.position + pyro.transform.forward * 16);
		AllyUnit pounced = Ally(p, stalker.transform.position + stalker.transform.forward * 10);
		p.Do("wait 11");
		Assert.True(burnt.IsDied());
		// The Stalker's target lives through 11 s but not 14.
		Assert.False(pounced.IsDied());
		p.Do("wait 3");
		Assert.True(pounced.IsDied());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AJammersEMPRocketLocksATower()
	{
		Player p = Level();
		// Fixes Unity's random sequence so the run repeats.
		Random.seed = 7;
		Tower tower = BuildTower(p, "-20 25");
		Enemy jammer = Play.Spawn(p, "Jammer", At);
		// The tower cannot kill the Jammer before its rocket comes at about 12 s.
		jammer.SetHealth(100000);
		p.Do("wait 12.1");
		Assert.Contains(Engine.Roots(), r => r.GetComponent<EMPRocket>() != null);
		bool locked = false;
		// Polls for up to 100 s in half-second steps.
		for(int i = 0; i < 200 && !locked; i++) {
			p.Do("wait 0.5");
			locked = Shown(tower, "Stun");
		}
		Assert.True(locked);
		p.Do("wait 4");
		// The lock is off again within 4 s.
		Assert.False(Shown(tower, "Stun"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StunSlowBurnAndWeakenRunTheirCourse()
	{
		Player p = Level();
		Enemy stunned = Play.Spawn(p, "Grunt", At, false);
		Enemy slowed = Play.Spawn(p, "Grunt", At + new Vector3(0, 0, -30), false);
		Enemy burnt = Play.Spawn(p, "Grunt", At + new Vector3(30, 0, 0));
		Enemy weak = Play.Spawn(p, "Brute", At + new Vector3(30, 0, -30));
		stunned.SetStun(2);
		// 50 halves the Grunt's speed of 8. It covers about 4 units in the first second, and about
		// 8 a second once the 2 s are over.
		slowed.SetSlow(2, 50);
		burnt.SetBurn(5, 3);
		weak.SetWeaken(3, 2);
		Vector3 a = stunned.transform.position, b = slowed.transform.position;
		Assert.True(Shown(stunned, "Stun") && Shown(slowed, "Slow") && Shown(burnt, "Burn"));
		p.Do("wait 1");
		// Stunned for 2 s, it has not moved after one.
		Assert.Equal(a, stunned.transform.position);
		Assert.InRange(Vector3.Distance(b, slowed.transform.position), 3.5f, 4.5f);
		weak.OnAttacked(100);
		Assert.Equal(130, weak.health);
		p.Do("wait 1.5");
		Assert.Equal(50, burnt.health);
		// Both effects are over by 2.5 s, and the stunned Grunt walks again.
		Assert.False(Shown(stunned, "Stun") || Shown(slowed, "Slow"));
		Assert.NotEqual(a, stunned.transform.position);
		b = slowed.transform.position;
		p.Do("wait 1");
		Assert.InRange(Vector3.Distance(b, slowed.transform.position), 7.5f, 8.5f);
		p.Do("wait 1");
		Assert.False(Shown(burnt, "Burn"));
		int health = burnt.health;
		weak.OnAttacked(100);
		Assert.Equal(60, weak.health);
		p.Do("wait 2");
		// After its 3 s the burn deals no more damage.
		Assert.Equal(health, burnt.health);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DamageIsScaledByArmorOrResistAndNeverBelowOne()
	{
		Player p = Level();
		Enemy brute = Play.Spawn(p, "Brute", At);
		// Type 0 is cut by armor and type 1 by resist. With neither, 100 takes 100. With resist 2,
		// 10 of type 1 takes 8. With armor 9, 20 of type 0 takes 11. A hit of 0 still takes 1.
		brute.OnAttacked(100, 0);
		Assert.Equal(150, brute.health);
		brute.OnAttacked(100, 1);
		Assert.Equal(50, brute.health);
		brute.SetResist(2);
		brute.OnAttacked(10, 1);
		Assert.Equal(42, brute.health);
		brute.SetArmor(9);
		brute.OnAttacked(20, 0);
		Assert.Equal(31, brute.health);
		brute.OnAttacked(0, 0);
		Assert.Equal(30, brute.health);
		brute.OnAttacked(60, 0);
		Assert.True(brute.IsDied());
		Assert.Equal("518", Play.Text("UI Root/WaveInfo/GoldText"));
	}

	[Fact]
	public void ABlinkingUnitJumpsToItsPointWhenInRange()
	{
		Player p = Level();
		AllyUnit ally = Ally(p, At);
		ally.blinkRange = 20;
		// 15 away is inside blinkRange 20, so it stands there after one 0.05 s wait.
		ally.SetSpawnPosition(At + new Vector3(15, 0, 0));
		p.Do("wait 0.05");
		Assert.Equal(At + new Vector3(15, 0, 0), ally.transform.position);
		// Sent straight back, it does not blink again: after 0.05 s it is still more than 13 from
		// At.
		ally.SetSpawnPosition(At);
		p.Do("wait 0.05");
		Assert.True(Vector3.Distance(At, ally.transform.position) > 13);
	}

	[Fact]
	public void OnlyWhatAttacksAirHitsAFlyingUnit()
	{
		Player p = Level();
		Tower tower = BuildTower(p, "-20 25");
		Enemy drone = Play.Spawn(p, "Drone", At);
		Enemy grunt = Play.Spawn(p, "Grunt", At + new Vector3(4, 0, 0));
		Assert.Equal(Unit.FLY_POSITION, drone.GetModel().localPosition);
		int droneHealth = drone.health, gruntHealth = grunt.health;
		// The Drone 4 away keeps its health while the Grunt loses the full 10.
		grunt.OnAttacked(10, 0, 8);
		Assert.Equal(droneHealth, drone.health);
		Assert.Equal(gruntHealth - 10, grunt.health);
		// With the Grunt gone, the Drone is the only enemy left for the ally and the tower.
		grunt.DestroySelf();
		AllyUnit ally = Ally(p, At + new Vector3(0, 0, -3));
		p.Do("wait 1");
		Assert.Null(ally.GetTarget());
		Assert.Same(drone, tower.GetTarget());
		Assert.True(drone.health < 50);
	}

	[Fact]
	public void ABossIsNeverTheLastEnemyAndKillingItCountsForItsAchievement()
	{
		Player p = Level();
		Enemy boss = Play.Spawn(p, "Destroyer", At + new Vector3(10, 0, 0));
		Enemy grunt = Play.Spawn(p, "Grunt", At);
		Assert.True(boss.IsBoss());
		// The Grunt is returned even though the boss was spawned too.
		Assert.Same(grunt, GameManager.instance.GetLastEnemyNotBoss());
		grunt.Killed();
		// Lets the killed Grunt leave the lists.
		p.Do("wait 0.05");
		Assert.Null(GameManager.instance.GetLastEnemyNotBoss());
		boss.Killed();
		AchievementData data = GameManager.instance.achievementData;
		Assert.Equal(1, data.bossCount);
		Assert.True(data.completed[AchievementData.NUTS_AND_BOLTS]);
		Assert.Equal("Scrap Metal", Play.Text("UI Root/Achievement/Name"));
	}

	[Fact]
	public void ANewEnemysButtonShowsItsBoardAndPausesTheGame()
	{
		Player p = Level(true);
		Assert.Contains("UI Root/NewEnemyGroup/Grunt/Icon [Grunt]", Play.CallWave(p));
		p.Do("wait 1");
		// After a second the button sits at x 55.
		Assert.Equal(55, Player.Find("UI Root/NewEnemyGroup/Grunt").transform.localPosition.x, 1);
		string board = p.Do("click UI Root/NewEnemyGroup/Grunt/Button");
		Assert.Contains("UI Root/NewEnemyBoard/Name: \"Grunt\"", board);
		Assert.Contains("UI Root/NewEnemyBoard/Description: \"A foot soldier", board);
		Assert.Equal(0, Time.timeScale);
		p.Do("wait 1");
		// The clicked button is removed even while the game is paused.
		Assert.Null(Player.Find("UI Root/NewEnemyGroup/Grunt"));
		p.Do("click UI Root/NewEnemyBoard/CloseButton");
		p.Do("wait 1");
		Assert.Equal(1, Time.timeScale);
		Assert.False(Player.Find("UI Root/NewEnemyBoard").activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnUnclickedButtonLeavesAfter20SecondsAndTheOthersCloseUp()
	{
		Player p = Level();
		Play.Spawn(p, "Grunt", At);
		p.Do("wait 5");
		// The Runner's button comes at 5 s; the second Grunt adds none.
		Play.Spawn(p, "Runner", At);
		Play.Spawn(p, "Grunt", At);
		Transform group = GameManager.instance.newEnemyGroup;
		Assert.Equal(2, group.childCount);
		// The second button sits at y -340. Once the Grunt's is gone it moves up to -220, one slot
		// of 120.
		Assert.Equal(-340, group.FindChild("Runner").localPosition.y, 1);
		// 5 + 16 = 21 s, which is past the Grunt button's 20 s.
		p.Do("wait 16");
		Assert.Null(group.FindChild("Grunt"));
		Assert.Equal(-220, group.FindChild("Runner").localPosition.y, 1);
		// 26 s is past the Runner button's 20 s, counted from 5 s.
		p.Do("wait 5");
		Assert.Equal(0, group.childCount);
	}

	[Fact]
	public void TheFogHidesEnemiesUntilARevealerComesNear()
	{
		Player p = Level(true);
		Play.CallWave(p);
		p.Do("wait 0.5");
		Enemy grunt = GameManager.instance.enemyGroup.GetComponentInChildren<Enemy>();
		Assert.False(grunt.IsShowed());
		// Hidden enemies are left out of the show listing.
		Assert.DoesNotContain("EnemyGroup/Grunt/Grunt", p.Do("show EnemyGroup"));
		BuildTower(p, "-36 24");
		Assert.True(grunt.IsShowed());
		Assert.Contains("EnemyGroup/Grunt/Grunt", p.Do("show EnemyGroup"));
		Assert.False(GameManager.instance.fow.IsVisible(new Vector3(60, 0, 40)));
		// An ally at (50, 0, 40) reveals the point 10 away.
		Ally(p, new Vector3(50, 0, 40));
		Assert.True(GameManager.instance.fow.IsVisible(new Vector3(60, 0, 40)));
	}
}
