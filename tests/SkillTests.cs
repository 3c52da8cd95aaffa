/*
 * drives the defence scene through the host's click, tap and wait commands and checks the skill
 * bar: when each bar slides in, what each skill does in play, when it recharges, how a purchase
 * unlocks it and how tech levels from the save change it. The static helpers read a bar's state
 * from its UI children under UI Root/SkillGroup. Battle is the usual setup: a fresh engine, the
 * tech levels and bought skills, the instruction skipped and the first wave called. Each test
 * begins with Play.NewEngine, so no state carries from one test to the next.
 */
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class SkillTests
{
	static GameManager Game => GameManager.instance;
	/// <summary>
	/// a bar is found by the skill's name; Locked, Ready, Selected and Charge read its Lock child,
	/// its Skill component, its Background sprite and its Top sprite.
	/// </summary>
	static Transform Bar(string skill) => Player.Find("UI Root/SkillGroup/" + skill).transform;
	static bool Locked(string skill) => Bar(skill).FindChild("Lock").gameObject.activeSelf;
	static bool Ready(string skill) => Bar(skill).GetComponent<Skill>().CanUse();
	static bool Selected(string skill) => Bar(skill).FindChild("Background").GetComponent<UISprite>().spriteName == "skill_bottom_selected";
	static float Charge(string skill) => Bar(skill).FindChild("Top").GetComponent<UISprite>().fillAmount;
	/// <summary>
	/// gathers T from under every root, so it also finds objects, such as BurnArea and MobilTurret,
	/// that sit outside the game's groups.
	/// </summary>
	static T[] All<T>() where T : Component => Engine.Roots().SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();
	static SkillAllyUnit[] Troops => Game.allyGroup.GetComponentsInChildren<SkillAllyUnit>();
	/// <summary>
	/// invariant culture keeps a dot as the decimal sign whatever the machine's locale; only x and
	/// z are sent, so y is dropped.
	/// </summary>
	static string Tap(Vector3 at) => System.FormattableString.Invariant($"tap {at.x} {at.z}");

	// level 1 of the campaign, the instruction skipped and the first wave called, with these tech levels and bought skills
	static Player Battle(int shocktroop = 0, int bombard = 0, params string[] bought)
	{
		Play.NewEngine();
		MapSelect.gameData = new GameData();
		// the two levels go to slots 4 and 5 of the save's upgrades, the slots
		// TechLevelsFromTheSaveChangeTheSkills reads back as the shock troop and bombard values.
		MapSelect.gameData.upgrades[4] = shocktroop;
		MapSelect.gameData.upgrades[5] = bombard;
		Player p = new Player("defence");
		p.Do("wait 0.5");
		p.Do("click UI Root/Instruction/SkipButton");
		foreach(string skill in bought) {
			// a purchase is paid only when armed first; without this the OK button leaves the
			// skill locked, as ALockedSkillOpensTheBuyBoard... shows.
			StoreKitBinding.PayNextPurchase();
			p.Do("click UI Root/SkillGroup/" + skill);
			p.Do("click UI Root/BuySkillBoard/OkButton");
		}
		// skills start charging only once a wave is called, so a battle without this call would
		// leave every skill unready.
		CallWave(p);
		return p;
	}

	// waits for the incoming-wave button, then calls the wave with it
	static void CallWave(Player p)
	{
		// waits in 1 s steps for up to 40 s; if the button never shows, the wave is still clicked.
		Play.WaitFor(p, () => Player.Find("UI Root/IncommingGroup").activeSelf, 40);
		Play.CallWave(p);
	}

	[Fact]
	public void LevelOneShowsTheInstructionThenSlidesShockTroopAndBombardInAtWavesThreeAndSix()
	{
		Play.NewEngine(); // the level's waves 4 s apart, to reach wave 6 quickly
		Transform level = (Resources.Load("Levels/Level1/Level1") as GameObject).transform;
		int n = 0;
		foreach(WaveConfig w in level.GetComponentsInChildren<WaveConfig>()) {
			// wave n starts at 4·n seconds: 0, 4, 8, and so on.
			w.startTime = 4 * n++;
		}
		Player p = new Player("defence");
		p.Do("wait 0.5");
		Assert.True(Player.Find("UI Root/Instruction").activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.False(Locked("ShockTroop") || Locked("Bombard"));
		Assert.True(Locked("Overcharge") && Locked("MobilTurret"));
		p.Do("click UI Root/Instruction/SkipButton");
		for(int wave = 1; wave <= 6; wave++) {
			// -270 is a bar slid in and -400 one still hidden; the shock troop bar is in from wave
			// 4 on, and the bombard bar only after wave 6 is called.
			Assert.Equal(wave > 3 ? -270 : -400, Bar("ShockTroop").localPosition.y);
			Assert.Equal(-400, Bar("Bombard").localPosition.y);
			CallWave(p);
			p.Do("wait 1");
			// waves 3 and 6 open the new-enemy board naming the new skill, and it must be closed
			// before the next wave can be called.
			if(wave == 3 || wave == 6) {
				string skill = wave == 3 ? "ShockTroop" : "Bombard";
				Assert.Equal(-270, Bar(skill).localPosition.y);
				Assert.Equal(wave == 3 ? "Shock Troops" : "Bombard", Play.Text("UI Root/NewEnemyBoard/Name"));
				p.Do("click UI Root/NewEnemyBoard/CloseButton");
			} else {
				Assert.False(Player.Find("UI Root/NewEnemyBoard").activeSelf);
			}
		}
		Assert.Equal(-400, Bar("Overcharge").localPosition.y);
	}

	[Fact]
	public void OutsideTheFirstCampaignLevelAllFourSkillsSlideInAtOnceWithoutTheInstruction()
	{
		Play.NewEngine();
		MapSelect.mode = MapSelect.HEROIC;
		Player p = new Player("defence");
		p.Do("wait 1");
		Assert.False(Player.Find("UI Root/Instruction").activeSelf);
		Assert.All(new[] { "ShockTroop", "Bombard", "Overcharge", "MobilTurret" }, s => Assert.Equal(-270, Bar(s).localPosition.y));
	}

	[Fact]
	public void ShockTroopDropsTwoSoldiersOnTheLaneUntilTheirTimeEndsThenRecharges()
	{
		Player p = Battle();
		p.Do("click UI Root/SkillGroup/ShockTroop");
		Assert.True(Selected("ShockTroop"));
		// a lane point; at tech level 0 this drops two troops of 30 health each.
		p.Do("tap 58 8");
		Assert.Equal(2, Troops.Length);
		Assert.All(Troops, t => Assert.Equal(30, t.GetHealthMax()));
		Assert.False(Selected("ShockTroop") || Ready("ShockTroop"));
		// the troops are gone after 18 s but the skill is not ready until 2.5 s later, so it
		// recharges between 18 and 20.5 s after use.
		p.Do("wait 18");
		Assert.Empty(Troops);
		Assert.False(Ready("ShockTroop"));
		p.Do("wait 2.5");
		Assert.True(Ready("ShockTroop"));
	}

	[Fact]
	public void BombardStrikesTheAreaAndLeavesBurningGround()
	{
		Player p = Battle(bombard: 3);
		p.Do("wait 4");
		// the enemy with the largest x is taken as the one to strike.
		Enemy first = Play.Enemies().OrderBy(e => e.transform.position.x).Last();
		int health = first.health;
		p.Do("click UI Root/SkillGroup/Bombard");
		p.Do(Tap(first.transform.position));
		p.Do("wait 2");
		// a destroyed Unity object compares equal to null, so a killed enemy counts as hit.
		Assert.True(first == null || first.health < health);
		Assert.Equal(4, All<BurnArea>().Length);
		// health is taken per enemy now, so that after 3.2 s at least one of them must have lost
		// health to the burning or died.
		var before = Play.Enemies().ToDictionary(e => e, e => e.health);
		p.Do("wait 3.2");
		Assert.Contains(before.Keys, e => e == null || e.health < before[e]);
		Assert.Empty(All<BurnArea>());
		Assert.False(Ready("Bombard"));
	}

	[Fact]
	public void OverchargeStrikesOnlyAnEnemyTheFogOfWarShows()
	{
		Player p = Battle(0, 0, Skill.OVERCHARGE);
		p.Do("wait 4");
		Enemy first = Play.Enemies().OrderBy(e => e.transform.position.x).Last();
		int health = first.health;
		p.Do("click UI Root/SkillGroup/Overcharge");
		// with nothing revealing it, the strike hits nothing and the skill stays selected and
		// ready; shock troops dropped on that spot come before the second try.
		p.Do(Tap(first.transform.position));
		Assert.Equal(health, first.health);
		Assert.True(Selected("Overcharge") && Ready("Overcharge"));
		p.Do("click UI Root/SkillGroup/ShockTroop");
		p.Do(Tap(first.transform.position));
		p.Do("click UI Root/SkillGroup/Overcharge");
		Enemy[] near = Play.Enemies();
		health = near.Sum(e => e.health);
		p.Do(Tap(first.transform.position));
		// the summed health of the enemies present must fall by at least 20, a killed one counting
		// as 0.
		Assert.True(near.Sum(e => e == null ? 0 : e.health) <= health - 20);
		Assert.False(Selected("Overcharge") || Ready("Overcharge"));
	}

	[Fact]
	public void MobilTurretFiresAtEnemiesForItsTime()
	{
		Player p = Battle(0, 0, Skill.MOBITURRET);
		p.Do("click UI Root/SkillGroup/MobilTurret");
		p.Do("tap -30 40");
		MobilTurret turret = All<MobilTurret>().FirstOrDefault();
		Assert.True(Vector3.Distance(new Vector3(-30, 0, 40), turret.transform.position) < 1);
		Assert.False(Ready("MobilTurret"));
		p.Do("wait 3");
		Assert.Contains(Play.Enemies(), e => e.health < e.GetHealthMax());
		// 15.5 s after it was placed, the turret is gone.
		p.Do("wait 12.5");
		Assert.Null(All<MobilTurret>().FirstOrDefault());
	}

	[Fact]
	public void SkillsChargeOnlyOnceTheBattleStartsAndATapOffTheLanesOrASecondClickUsesNothing()
	{
		Player p = Play.Start("defence");
		p.Do("wait 0.5");
		p.Do("click UI Root/Instruction/SkipButton");
		p.Do("click UI Root/SkillGroup/Bombard");
		Assert.False(Selected("Bombard"));
		// 85 s before any wave is called is not enough to charge Bombard.
		p.Do("wait 85");
		Assert.False(Ready("Bombard"));
		CallWave(p);
		p.Do("click UI Root/SkillGroup/Bombard");
		// a point off the lanes leaves the skill selected and ready, and a second click on the bar
		// deselects it, so the next tap uses nothing.
		p.Do("tap -60 -40");
		Assert.True(Selected("Bombard") && Ready("Bombard"));
		p.Do("click UI Root/SkillGroup/Bombard");
		Assert.False(Selected("Bombard"));
		p.Do("tap -30 40");
		Assert.True(Ready("Bombard"));
		Assert.Empty(All<BurnArea>());
	}

	[Fact]
	public void CallingAWaveEarlyCutsTheCooldownByHalfTheRechargeTimesHowEarly()
	{
		Player p = Battle();
		p.Do("click UI Root/SkillGroup/Bombard");
		p.Do("tap -30 40");
		CallWave(p);
		// the fill read at once after the early call lies between 0.22 and 0.34.
		Assert.InRange(Charge("Bombard"), 0.22f, 0.34f);
	}

	[Fact]
	public void TechLevelsFromTheSaveChangeTheSkills()
	{
		Player p = Battle(shocktroop: 4, bombard: 4);
		// at tech level 4 the recharges are 16 and 65, and the troops have 45 health and 1 armor
		// against 30 health at level 0.
		Assert.Equal(16, Bar("ShockTroop").GetComponent<Skill>().GetRecharge());
		Assert.Equal(65, Bar("Bombard").GetComponent<Skill>().GetRecharge());
		p.Do("click UI Root/SkillGroup/ShockTroop");
		p.Do("tap 58 8");
		Assert.All(Troops, t => Assert.Equal(45, t.GetHealthMax()));
		Assert.All(Troops, t => Assert.Equal(1, t.armor));
	}

	[Fact]
	public void ALockedSkillOpensTheBuyBoardAndUnlocksOnlyWhenThePurchasePays()
	{
		Player p = Play.Start("defence");
		p.Do("wait 0.5");
		p.Do("click UI Root/Instruction/SkipButton");
		p.Do("click UI Root/SkillGroup/Overcharge");
		Assert.Equal("Overcharge", Play.Text("UI Root/BuySkillBoard/Title"));
		Assert.Equal(0, Time.timeScale);
		p.Do("click UI Root/BuySkillBoard/CancelButton");
		Assert.False(Player.Find("UI Root/BuySkillBoard").activeSelf);
		Assert.Equal(1, Time.timeScale);
		p.Do("click UI Root/SkillGroup/Overcharge");
		// the purchase is not paid, so the board closes and the skill and the save stay as they
		// were.
		p.Do("click UI Root/BuySkillBoard/OkButton");
		Assert.False(Player.Find("UI Root/BuySkillBoard").activeSelf);
		Assert.True(Locked("Overcharge"));
		Assert.False(Bar("Overcharge").GetComponent<Skill>().unlocked);
		Assert.Null(GameData.Load().skills[3]);
		StoreKitBinding.PayNextPurchase();
		p.Do("click UI Root/SkillGroup/MobilTurret");
		p.Do("click UI Root/BuySkillBoard/OkButton");
		Assert.False(Locked("MobilTurret"));
		Assert.True(Bar("MobilTurret").GetComponent<Skill>().unlocked);
		Assert.True(Locked("Overcharge"));
		// loading after a reset shows the paid purchase was written to the save, at index 2.
		Engine.Reset();
		Assert.Equal(Skill.MOBITURRET, GameData.Load().skills[2]);
	}

	[Fact]
	public void BombardOnThePortalDamagesItAndDestroyedItStopsTheGroupsOfItsLane()
	{
		Player p = Battle();
		Portal portal = All<Portal>().FirstOrDefault();
		Assert.Equal(100, portal.health);
		p.Do("click UI Root/SkillGroup/Bombard");
		p.Do("click Portal(Clone)");
		p.Do("wait 2");
		// at bombard level 0 one strike takes the portal from 100 down to between 10 and 55; the
		// second Battle call starts a fresh engine with level 5, which destroys it.
		Assert.InRange(portal.health, 10, 55);
		p = Battle(bombard: 5);
		p.Do("click UI Root/SkillGroup/Bombard");
		p.Do("click Portal(Clone)");
		p.Do("wait 3");
		Assert.Null(All<Portal>().FirstOrDefault());
		CallWave(p);
		// once its portal is gone, Lane1's incoming button stays hidden and no Runner comes in the
		// next 10 s.
		Assert.False(Player.Find("UI Root/IncommingGroup/Lane1").activeSelf);
		p.Do("wait 10");
		Assert.DoesNotContain(Play.Enemies(), e => e.name == "Runner");
	}
}
