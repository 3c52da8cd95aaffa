/*
 * drives each hero through level 1 with simulated clicks, taps and waits on a Player, then checks
 * his position, health, experience, HUD bars and skill effects. Start loads the level for a hero
 * id and raises his level. Fight builds on Start: it sends the focused hero to a lane point, lets
 * him walk for ten seconds and calls wave 1. Skill tests force a skill by setting its attackTime
 * to 0 and waiting a tenth of a second. Every test ends by checking that the engine logged no
 * errors.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// the hero on level 1, through the host's scenes
public class HeroTests
{
	static GameManager Game => GameManager.instance;
	/// <summary>
	/// read anew on each use, so the count follows soldiers that die or are trained.
	/// </summary>
	static AllyUnit[] Soldiers => Game.allyGroup.GetComponentsInChildren<AllyUnit>();
	static bool Shown(string path) => Player.Find(path).activeSelf;
	static float Fill(string path) => Player.Find(path).GetComponent<UISprite>().fillAmount;

	// level 1 with hero id (GameData.hero) raised to the given level, its instruction skipped
	static Player Start(int id, out Hero hero, int level = 1)
	{
		Player p = Play.Level1(id);
		// ids start at 1: id 1 takes HERO_NAMES[0], the "Assault" that the id-1 tests click and
		// search under.
		hero = Player.Find(Hero.HERO_NAMES[id - 1]).GetComponent<Hero>();
		// each UpgradeLevel call raises one level, and the level never passes 10, so a requested
		// level above 10 would never end this loop.
		while(hero.level < level) {
			hero.UpgradeLevel();
		}
		return p;
	}

	// the hero at the given level sent to a point of lane 0 (by default beside slot 1, where a barrack may be built first), then wave 1 called
	static Player Fight(int id, out Hero hero, bool barrack = false, int level = 10, string at = "-30 14")
	{
		Player p = Start(id, out hero, level);
		if(barrack) {
			BuildBarrack(p);
		}
		// the button focuses the hero, so the next tap is read as his destination; the ten-second
		// wait lets him get there before the wave is called.
		p.Do("click UI Root/HeroGroup/HeroButton");
		p.Do("tap " + at);
		p.Do("wait 10");
		Play.CallWave(p);
		return p;
	}

	// a barrack on slot 1: its soldiers stand on lane 0 around (-30, 10)
	static void BuildBarrack(Player p)
	{
		Play.Build(p, "click BuildingGroup/EmptySlot", "Barrack");
	}

	static void WaitFor(Player p, System.Func<bool> done, float seconds = 40)
	{
		// the assert after the wait fails the test if the condition still does not hold once the
		// time is up.
		Play.WaitFor(p, done, seconds, 0.2f);
		Assert.True(done());
	}

	/// <summary>
	/// distance is measured in three dimensions, and an enemy exactly at the radius counts as near.
	/// </summary>
	static Enemy[] Near(Hero hero, float radius) =>
		Play.Enemies().Where(e => Vector3.Distance(e.transform.position, hero.transform.position) <= radius).ToArray();

	[Fact]
	public void TheChosenHeroSpawnsAtLaneZerosEndWithHisIconLevelAndTutorial()
	{
		Play.NewEngine();
		Player p = new Player("defence");
		// the changes made by loading the scene, read once to check what the hero fills into the
		// HUD.
		string hud = p.Changes();
		Hero hero = Player.Find("Assault").GetComponent<Hero>();
		Assert.True(Vector3.Distance(hero.transform.position, new Vector3(54, 0, -26)) < 1);
		Assert.Contains("HeroGroup/Icon [Assault]", hud);
		Assert.Contains("HeroGroup/LevelText: \"1\"", hud);
		Assert.Contains("HeroGroup/HeroTutorial(Clone) [hero_tutorial]", hud);
		p.Do("wait 1");
		p.Do("click UI Root/Instruction/SkipButton");
		// a line starting with "- " marks a removed object, so the first press of the hero button
		// takes the tutorial away.
		Assert.Contains("- UI Root/HeroGroup/HeroTutorial(Clone)", p.Do("click UI Root/HeroGroup/HeroButton"));

		Play.NewEngine();
		MapSelect.gameData = new GameData();
		// hero 0 means no hero at all: the HUD group stays hidden and no Assault object is made.
		MapSelect.gameData.hero = 0;
		new Player("defence");
		Assert.False(Shown("UI Root/HeroGroup"));
		Assert.Null(Player.Find("Assault"));
		Assert.Empty(Engine.Errors);
	}

	// six seconds of the hero's walk, never inside level 1's rock
	static void WalkOutsideTheRock(Player p, Hero hero)
	{
		for(int i = 0; i < 30; i++) {
			p.Do("wait 0.2");
			Vector3 at = hero.transform.position;
			Assert.False(at.x > 46.5f && at.x < 55.5f && at.z > -15.5f && at.z < -10.5f, "inside the rock at " + at);
		}
	}

	[Fact]
	public void AFocusedHeroWalksAroundTheRockToATappedLaneAndIgnoresTapsOffTheLanes()
	{
		Player p = Start(1, out Hero hero);
		p.Do("click UI Root/HeroGroup/HeroButton");
		Assert.True(Shown("UI Root/HeroGroup/HeroButton/Selected"));
		// a tap off every lane does nothing: the hero stays at his spawn point and is still
		// focused.
		p.Do("tap 0 0");
		p.Do("wait 1");
		Assert.True(Vector3.Distance(hero.transform.position, new Vector3(54, 0, -26)) < 1);
		Assert.True(hero.IsFocusing());

		p.Do("tap 56 6");
		// a tap on a lane ends the focus, which hides the selection mark, and starts the walk.
		Assert.False(Shown("UI Root/HeroGroup/HeroButton/Selected"));
		WalkOutsideTheRock(p, hero);
		Assert.True(Vector3.Distance(hero.transform.position, new Vector3(56, 0, 6)) < 1);

		p.Do("click Assault");
		Assert.True(hero.IsFocusing());
		Assert.True(Shown("UI Root/HeroGroup/HeroButton/Selected"));

		// on the way back two small barriers stand before the rock: one of two boxes side by side, one of a single box
		foreach(float[] boxes in new[] { new[] { 55.6f, 0, 55.5f, -1.5f }, new[] { 55.4f, -4 } }) {
			GameObject barrier = new GameObject("Barrier");
			barrier.AddComponent<BlockGroup>();
			// each pair of numbers is one box's x and z: the first barrier gets (55.6, 0) and
			// (55.5, -1.5), the second only (55.4, -4).
			for(int i = 0; i < boxes.Length; i += 2) {
				GameObject box = new GameObject("Box");
				box.layer = 9;
				box.transform.parent = barrier.transform;
				box.transform.position = new Vector3(boxes[i], 0, boxes[i + 1]);
				box.AddComponent<BoxCollider>();
			}
		}
		// one frame runs with the barriers in place before the tap that sends the hero back past
		// them.
		p.Do("wait 0.1");
		p.Do("tap 54 -26");
		WalkOutsideTheRock(p, hero);
		Assert.True(Vector3.Distance(hero.transform.position, new Vector3(54, 0, -26)) < 1);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheHeroFightsGainsExperienceFromKillsAndLevelsUp()
	{
		Player p = Start(1, out Hero hero);
		p.Do("click UI Root/HeroGroup/HeroButton");
		p.Do("tap -30 40");
		p.Do("wait 10");
		Play.CallWave(p);
		WaitFor(p, () => hero.experian > 0);
		p.Do("wait 0.1");
		Assert.True(hero.health < 180);
		// 180 and 60 are the level-1 health and experience marks, so each bar's fill is the value
		// over its mark, to two places.
		Assert.Equal(1f * hero.health / 180, Fill("UI Root/HeroGroup/HealthBar"), 2);
		Assert.Equal(hero.experian / 60f, Fill("UI Root/HeroGroup/ExperianBar"), 2);

		// at exactly 60 the hero is still level 1, as the next test shows, so level 2 comes with
		// his next kill.
		hero.experian = 60;
		WaitFor(p, () => hero.level == 2);
		p.Do("wait 0.1");
		Assert.Equal("2", Play.Text("UI Root/HeroGroup/LevelText"));
		// the rise leaves under 60 experience and lifts the health mark from 180 to 205; level 2
		// also adds Feast and shows its object.
		Assert.True(hero.experian < 60 && hero.GetHealthMax() == 205);
		Assert.NotNull(hero.GetComponent<Feast>());
		Assert.True(Shown("Assault/Feast"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AKilledHeroLeavesAndComesBackWithFullHealthWhenTheRebornBarRunsOut()
	{
		Player p = Start(1, out Hero hero);
		hero.OnAttacked(100000);
		p.Do("wait 0.1");
		Assert.False(hero.gameObject.activeSelf);
		Assert.NotNull(Player.Find("DieGroup/Assault_die(Clone)"));
		p.Do("click UI Root/HeroGroup/HeroButton");
		Assert.False(hero.IsFocusing());
		p.Do("wait 10");
		// half the bar is gone after ten seconds, so a level-1 hero stays down about twenty, which
		// the next wait completes.
		Assert.Equal(0.5f, Fill("UI Root/HeroGroup/RebornBar"), 1);
		p.Do("wait 10");
		Assert.True(hero.gameObject.activeSelf);
		Assert.Equal(180, hero.health);
		Assert.False(Shown("UI Root/HeroGroup/RebornBar"));
		p.Do("click UI Root/HeroGroup/HeroButton");
		Assert.True(hero.IsFocusing());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ExperienceLevelsUpOnlyPastTheLevelsMarkAndStopsAtTheLastLevel()
	{
		Player p = Start(1, out Hero hero);
		Play.CallWave(p);
		p.Do("wait 0.5");
		Enemy grunt = Play.Enemies()[0];
		// OnKillEnemy is called directly with the same grunt as often as needed; the total lands
		// on 60 exactly and the level does not move.
		while(hero.experian < 60) {
			hero.OnKillEnemy(grunt);
		}
		Assert.Equal(60, hero.experian);
		Assert.Equal(1, hero.level);
		hero.OnKillEnemy(grunt);
		Assert.Equal(2, hero.level);
		// the kill past the mark raises the level and leaves experience at 0 instead of carrying
		// the excess over.
		Assert.Equal(0, hero.experian);

		while(hero.level < 5) {
			hero.UpgradeLevel();
		}
		Assert.Contains("Achievement/Name: \"Veteran Hero\"", p.Changes());
		for(int i = 0; i < 10; i++) {
			hero.UpgradeLevel();
		}
		Assert.Equal(10, hero.level);
		// ten more calls from level 5 still leave level 10, where respawn is 11.
		Assert.Equal(11, hero.respawn);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AssaultsFrenzyQuickensNearbySoldiersAndFeastHealsHimOnAKill()
	{
		Player p = Fight(1, out Hero hero, true);
		Assert.Equal(3, Soldiers.Length);
		// Frenzy sets rof to 1.4 while the hero stands by the soldiers; nine seconds after he
		// walks back to his spawn it is 1 again.
		Assert.All(Soldiers, s => Assert.Equal(1.4f, s.rof, 3));
		p.Do("click UI Root/HeroGroup/HeroButton");
		p.Do("tap 54 -26");
		p.Do("wait 9");
		Assert.All(Soldiers, s => Assert.Equal(1f, s.rof, 3));

		Enemy grunt = Play.Enemies()[0];
		grunt.health = 1;
		hero.health = 100;
		// Attack is started directly, so the kill comes from this blow and not from his own choice
		// of target; the one-health grunt dies and Feast lifts the hero from 100 to 107 or 108.
		hero.StartCoroutine(hero.Attack(grunt));
		p.Do("wait 1");
		Assert.True(grunt.IsDied());
		Assert.InRange(hero.health, 107, 108);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ReconsLockDownStunsHerTargetAndChemicalBombSlowsThoseAround()
	{
		Player p = Fight(2, out Hero hero, false, 10, "-30 40");
		WaitFor(p, () => hero.GetTarget() != null);
		// an attackTime of 0 makes the skill act within the following tenth of a second, which
		// every forced skill here relies on.
		hero.GetComponent<LockDown>().attackTime = 0;
		p.Do("wait 0.1");
		Assert.True(hero.GetTarget().transform.Find("Stun").gameObject.activeSelf);

		// the slow is checked on every enemy within 9 units, the same radius the wait looked for.
		WaitFor(p, () => Near(hero, 9).Length > 0);
		hero.GetComponent<ChemicalBomb>().attackTime = 0;
		p.Do("wait 0.1");
		Enemy[] around = Near(hero, 9);
		Assert.NotEmpty(around);
		Assert.All(around, e => Assert.True(e.transform.Find("Slow").gameObject.activeSelf));
		Assert.True(Player.Find("Recon/ChemicalBomb").GetComponent<ParticleSystem>().isPlaying);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EngineersMinesBlowUpUnderEnemiesAndFortifyArmsNearbySoldiers()
	{
		Player p = Start(3, out Hero hero, 7);
		p.Do("click UI Root/HeroGroup/HeroButton");
		p.Do("tap -5 11");
		p.Do("wait 9");
		// mines are searched for among the scene's root objects; the one found lies within 3 units
		// of the hero, where he stood.
		Mine[] mines = Engine.Roots().Select(r => r.GetComponent<Mine>()).Where(m => m != null).ToArray();
		Assert.Single(mines);
		Assert.True(Vector3.Distance(mines[0].transform.position, hero.transform.position) < 3);

		BuildBarrack(p);
		p.Do("click UI Root/HeroGroup/HeroButton");
		p.Do("tap -30 14");
		p.Do("wait 6");
		Assert.Equal(3, Soldiers.Length);
		// Fortify at level 7 gives each nearby soldier armor 1 and damageMin 5, and one more level
		// makes it 2 and 6 within 1.1 seconds.
		Assert.All(Soldiers, s => Assert.True(s.armor == 1 && s.damageMin == 5));
		hero.UpgradeLevel();
		p.Do("wait 1.1");
		Assert.All(Soldiers, s => Assert.True(s.armor == 2 && s.damageMin == 6));
		Play.CallWave(p);
		WaitFor(p, () => mines[0] == null, 20); // an enemy set it off: its own timer (30 s) has not run out yet

		p.Do("click UI Root/HeroGroup/HeroButton");
		p.Do("tap 54 -26");
		p.Do("wait 11");
		Assert.All(Soldiers, s => Assert.True(s.armor == 0 && s.damageMin == 2));

		// a mine laid under an enemy goes off at once and leaves nothing for the next enemy on that spot
		Vector3 spot = hero.transform.position;
		Play.Spawn(p, "Brute", spot);
		hero.GetComponent<Detonate>().attackTime = 0;
		p.Do("wait 0.1");
		Assert.DoesNotContain(Engine.Roots(), r => r.GetComponent<Mine>() != null && Vector3.Distance(r.transform.position, spot) < 3);
		Play.Spawn(p, "Runner", spot, false);
		p.Do("wait 0.5");
		Assert.Empty(Engine.Errors);

		// a mine whose timer runs out in the frame in which the next one is laid beside it blows that one too, collider and all
		System.Func<Mine> near = () => Engine.Roots().Select(r => r.GetComponent<Mine>()).FirstOrDefault(m => m != null && Vector3.Distance(m.transform.position, hero.transform.position) < 3);
		WaitFor(p, () => near() != null, 20);
		near().SetTime(0);
		hero.GetComponent<Detonate>().attackTime = 0;
		p.Do("wait 0.1");
		Play.Spawn(p, "Runner", hero.transform.position, false);
		p.Do("wait 0.5");
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SupportsBombingRunHitsTheRoadBehindHisTargetAndRebornMayBringHimStraightBack()
	{
		Player p = Fight(4, out Hero hero);
		WaitFor(p, () => hero.GetTarget() != null);
		foreach(Enemy e in Play.Enemies()) {
			// a health of 1000 keeps the enemies alive through the bombs, so the damage can be
			// read off them.
			e.SetHealth(1000);
		}
		hero.GetComponent<BombingRun>().attackTime = 0;
		p.Do("wait 0.6");
		Assert.True(Engine.Roots().Count(r => r.name == "ClusterLauncherExplosion(Clone)") >= 2);
		// a bomb deals level 3's 60 (the hero's own blows, 24-28, at most twice in that time, fall short)
		Assert.Contains(Play.Enemies(), e => e.health <= 1000 - 60);
		// the first bomb falls on the target, also just past a corner of its lane
		Enemy target = (Enemy) hero.GetTarget();
		// the target is moved 3 units out from the path point at its current index, keeping its
		// direction from that corner, then Attack is called on it directly.
		Vector3 corner = target.GetPath().points[target.GetPathIndex()];
		target.transform.position = corner + (target.transform.position - corner).normalized * 3;
		Vector3 at = target.transform.position;
		hero.GetComponent<BombingRun>().Attack(target);
		Assert.Contains(Engine.Roots(), r => r.name == "ClusterLauncherExplosion(Clone)" && Vector3.Distance(r.transform.position, at) < 0.1f);

		Reborn reborn = hero.GetComponent<Reborn>();
		foreach(long chance in new long[] { 100, 0 }) {
			// a one-level config with chance 100 and then 0: the first death brings the hero
			// straight back within 1.2 seconds, the second leaves him gone.
			reborn.SetLevelConfig(new List<object> { new Dictionary<string, object> { { "chance", chance } } });
			reborn.SetLevel(1);
			hero.OnAttacked(100000);
			p.Do("wait 1.2");
			Assert.Equal(chance == 100, hero.gameObject.activeSelf);
		}
		// after the failed reborn the ordinary respawn timer runs and is still above 9.
		Assert.True(hero.respawnTime > 9);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HeavyGunnersSmashingStunsThoseAroundAndKnockBackPushesHisTargetBackDownTheLane()
	{
		Player p = Fight(5, out Hero hero);
		WaitFor(p, () => Near(hero, 7).Length > 0);
		hero.GetComponent<Smashing>().attackTime = 0;
		p.Do("wait 0.1");
		Enemy[] around = Near(hero, 7);
		Assert.NotEmpty(around);
		Assert.All(around, e => Assert.True(e.transform.Find("Stun").gameObject.activeSelf));

		WaitFor(p, () => hero.GetTarget() != null);
		Enemy target = (Enemy) hero.GetTarget();
		target.SetHealth(1000);
		Vector3 at = target.transform.position;
		hero.GetComponent<KnockBack>().attackTime = 0;
		p.Do("wait 0.1");
		// a tenth of a second after the knock-back the target is in KNOCKING_BACK, and 0.2 seconds
		// later it is more than 5 units from where it stood.
		Assert.Equal(Unit.KNOCKING_BACK, target.GetStatus());
		p.Do("wait 0.2");
		Assert.True(Vector3.Distance(target.transform.position, at) > 5);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AKnockBackPastTheLaneStartStopsThereAndTheEnemyWalksOn()
	{
		// (-66, 40) is near where lane 0 begins, so the knock-back would carry the target past its
		// first path point.
		Player p = Fight(5, out Hero hero, false, 10, "-66 40");
		WaitFor(p, () => hero.GetTarget() != null);
		Enemy target = (Enemy) hero.GetTarget();
		target.SetHealth(1000);
		hero.GetComponent<KnockBack>().attackTime = 0;
		p.Do("wait 2");
		Assert.Equal(0, target.GetPathIndex());
		Assert.NotEqual(Unit.KNOCKING_BACK, target.GetStatus());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MarksmansSnippingHitsAnEnemyAnywhereAndMultiShotFiresAtSeveral()
	{
		Player p = Fight(6, out Hero hero, false, 2, "-30 40");
		WaitFor(p, () => Play.Enemies().Length > 0);
		Enemy far = Play.Enemies()[0];
		hero.GetComponent<Snipping>().attackTime = 0;
		p.Do("wait 0.1");
		Assert.True(far.IsDied());

		WaitFor(p, () => Near(hero, 24).Length > 1);
		Enemy[] all = Play.Enemies();
		int[] health = all.Select(e => e.health).ToArray();
		hero.GetComponent<MultiShot>().attackTime = 0;
		p.Do("wait 0.6");
		// each enemy is paired with its old health by its index in the same array, and at least
		// two must have lost health.
		Assert.True(all.Where((e, i) => e.health < health[i]).Count() >= 2);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MultiShotsLeftOverGoToTheLastEnemyAttackedNotToSoldiersComeAfterIt()
	{
		Player p = Start(6, out Hero hero, 8);
		// a grunt with huge health stands at the soldiers' post at (-30, 10), so it stays alive
		// through every shot.
		Enemy grunt = Play.Spawn(p, "Grunt", new Vector3(-30, 0, 10));
		grunt.SetHealth(100000);
		BuildBarrack(p);
		p.Do("click UI Root/HeroGroup/HeroButton");
		p.Do("tap -30 14");
		// at least three soldiers must exist, and the hero must be done spawning, before their
		// health is read.
		WaitFor(p, () => Soldiers.Length > 2 && hero.GetStatus() != Unit.SPAWING);
		int[] health = Soldiers.Select(s => s.health).ToArray();
		hero.GetComponent<MultiShot>().attackTime = 0;
		p.Do("wait 0.6");
		// every soldier keeps the health it had, so shots left over after the grunt are not spent
		// on them.
		Assert.Equal(health, Soldiers.Select(s => s.health).ToArray());
		Assert.Empty(Engine.Errors);
	}
}
