/*
 * Drives the menu scene and level 1 through the host. It checks map and mode unlocking, the battle
 * board, the hero board and its purchase, hero unlocks from heroic wins, star counting, the
 * encyclopedia, achievements, friend scores and invites, sounds, options, saving and tech
 * upgrades. The text that Do returns lists objects by path, with a sprite in brackets, text in
 * quotes and a colour after #; lines starting with "- " list objects that were turned off. A
 * typical test clicks map 1, enters the level with Battle and comes back with WinAndGoBack. Shared
 * state lives in the statics MapSelect.gameData, MapSelect.mode and Options.options. Restart
 * clears gameData, so the menu must read it from the save.
 */
using System.Linq;
using Prime31;
using Social;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static void Battle(Player p)
	{
		// Two seconds give the level scene time to load before the test acts in it.
		p.Do("click UI Root/BattleBoard/BattleButton");
		p.Do("wait 2");
	}

	// a won level (20 hearts: 3 stars), then the result board's button back to the menu
	static void WinAndGoBack(Player p)
	{
		GameManager.instance.ShowResultBoard(true);
		p.Do("wait 1");
		p.Do("click UI Root/ResultBoard/NextButton");
		p.Do("wait 2");
	}

	// the host started again on the same saved-data folder
	static Player Restart()
	{
		Engine.Reset();
		MapSelect.gameData = null;
		Player p = new Player("menu");
		p.Changes();
		return p;
	}

	static bool Active(string path)
	{
		// activeInHierarchy is true only when the object and all its parents are active.
		return Player.Find(path).activeInHierarchy;
	}

	[Fact]
	public void MapsOpenOneAfterAnotherAndModesOpenWithAStar()
	{
		Player p = Play.Start("menu");
		// Map 2 is locked at the start, so clicking it opens no battle board.
		p.Do("click UI Root/MapButtons/2");
		Assert.False(Active("UI Root/BattleBoard"));
		string board = p.Do("click UI Root/MapButtons/1");
		// Grey stars mark stars not yet earned, and the grey Heroic label marks a mode that stays
		// shut, so clicking it leaves the mode at CAMPAIGN.
		Assert.Contains("StarGroup/Star1 [star] #808080", board);
		Assert.Contains("Modes/Heroic/Label [text_heroic] #808080", board);
		p.Do("click UI Root/BattleBoard/Modes/Heroic");
		Assert.Equal(MapSelect.CAMPAIGN, MapSelect.mode);

		Battle(p);
		WinAndGoBack(p);
		string menu = p.Do("show UI Root");
		// After a 3-star win on map 1, map 2 opens, map 3 stays locked and the star count reads 3.
		Assert.Contains("MapButtons/2 [map_open]", menu);
		Assert.Contains("MapButtons/3 [map_locked]", menu);
		Assert.Contains("StarText: \"3\"", menu);
		board = p.Do("click UI Root/MapButtons/1");
		// A line that ends right after the sprite carries no tint, so Star3 and the Iron label are
		// now lit while the heroic star stays grey.
		Assert.Contains("StarGroup/Star3 [star]\n", board);
		Assert.Contains("StarGroup/Heroic [star_heroic] #808080", board);
		Assert.Contains("Modes/Iron/Label [text_iron]\n", board);
		Assert.Contains("Complete: \"Normal: [00FF00]Done[-]\"", board);
		Assert.Contains("- UI Root/BattleBoard/Complete", p.Do("click UI Root/BattleBoard/Modes/Iron"));
		Assert.Equal(MapSelect.IRON, MapSelect.mode);
		// Opening another map sets the mode back to CAMPAIGN, and map 2's Iron mode is grey
		// because that map has no star yet.
		board = p.Do("click UI Root/MapButtons/2");
		Assert.Contains("Name: \"Old Mill\"", board);
		Assert.Contains("Modes/Iron/Label [text_iron] #808080", board);
		Assert.Equal(MapSelect.CAMPAIGN, MapSelect.mode);
	}

	[Fact]
	public void TheBattleBoardShowsTheMapAndPlaysItInTheChosenModeAndDifficulty()
	{
		Player p = Play.Start("menu");
		// One star is enough to open the Heroic mode, while the second and third stars stay grey.
		MapSelect.gameData.maps[0].star = 1;
		string board = p.Do("click UI Root/MapButtons/1");
		Assert.Contains("Name: \"Green Crossing\"", board);
		Assert.Contains("Description: \"A quiet farm road where the first raiders come over the hills. Build a few...\"", board);
		Assert.Contains("ShowMore: \"show more\"", board);
		Assert.Contains("StarGroup/Star2 [star] #808080", board);
		Assert.Contains("FullDescription/Description: \"A quiet farm road where the first raiders come over the hills. Build a few towers near the bridge and hold the crossing until help arrives.\"",
			p.Do("click UI Root/BattleBoard/ShowMore"));
		p.Do("click UI Root/BattleBoard/FullDescription/CloseButton");
		// The Heroic mode replaces the description with its own and hides the show-more link.
		board = p.Do("click UI Root/BattleBoard/Modes/Heroic");
		Assert.Contains("Description: \"Elite waves\\nAll tower levels\\nNo lives to spare\"", board);
		Assert.Contains("- UI Root/BattleBoard/ShowMore", board);
		Assert.Contains("[battle_text_hard]", p.Do("click UI Root/BattleBoard/DifficultButton"));
		Assert.Contains("[battle_text_normal]", p.Do("click UI Root/BattleBoard/DifficultButton"));
		// The third click on the difficulty button ends on hard, as the health rate read after the
		// level starts confirms.
		p.Do("click UI Root/BattleBoard/DifficultButton");
		p.Do("click UI Root/BattleBoard/BattleButton");
		string game = p.Do("wait 2");
		float rate = UnitConfig.healthRate;
		// healthRate is static, so it is reset before the asserts; a failed assert would otherwise
		// leave the hard rate to the tests that follow.
		UnitConfig.healthRate = UnitConfig.NORMAL_RATE;
		// On map 1 in Heroic the level starts with 1 heart, 800 gold and 6 waves, and only lane
		// 0's incoming marker is shown.
		Assert.Contains("HeartText: \"1\"", game);
		Assert.Contains("GoldText: \"800\"", game);
		Assert.Contains("WaveText: \"WAVE   0/6\"", game);
		Assert.True(Player.Find("UI Root/IncommingGroup/Lane0").activeSelf);
		Assert.False(Player.Find("UI Root/IncommingGroup/Lane1").activeSelf);
		Assert.Empty(Engine.Errors);
		Assert.Equal(MapSelect.HEROIC, MapSelect.mode);
		Assert.Equal(UnitConfig.HARD_RATE, rate);
	}

	[Fact]
	public void TheHeroBoardSelectsHeroesAndUnlocksABoughtOneOnlyWhenPaid()
	{
		Player p = Play.Start("menu");
		string board = p.Do("click UI Root/HeroButton");
		// Assault is selected at the start: 4 of its 5 power stars are lit, Recon is grey and
		// locked, and the button offers to deselect.
		Assert.Contains("HeroBoard/Name: \"Assault\"", board);
		Assert.Contains("Power1/4 [power_star]\n", board);
		Assert.Contains("Power1/5 [power_star] #141414", board);
		Assert.Contains("Heroes/Recon/Icon [Recon_icon] #808080", board);
		Assert.Contains("Heroes/Recon/LockIcon [lock_icon]", board);
		Assert.Contains("SelectButton/Label [text_deselect]", board);
		// Deselecting sets hero to 0 and selecting again sets it to 1. Support, which is
		// enabledHeroes[3], is later saved as hero 4.
		Assert.Contains("- UI Root/HeroBoard/Mark", p.Do("click UI Root/HeroBoard/SelectButton"));
		Assert.Equal(0, MapSelect.gameData.hero);
		p.Do("click UI Root/HeroBoard/SelectButton");
		Assert.Equal(1, MapSelect.gameData.hero);
		// A locked Recon shows its unlock text, and Select does nothing until it is unlocked.
		Assert.Contains("[text_unlock_hero_2]", p.Do("click UI Root/HeroBoard/Heroes/Recon"));
		p.Do("click UI Root/HeroBoard/SelectButton");
		Assert.Equal(1, MapSelect.gameData.hero);

		Assert.Contains("[text_price]", p.Do("click UI Root/HeroBoard/Heroes/Support"));
		// Support has a price, so Select only starts a purchase; without payment the hero stays
		// locked.
		p.Do("click UI Root/HeroBoard/SelectButton");
		Assert.False(MapSelect.gameData.enabledHeroes[3]);
		Assert.True(Active("UI Root/HeroBoard/Heroes/Support/LockIcon"));
		// After this call the same Select click unlocks Support, and the unlock is saved at once,
		// as GameData.Load shows.
		StoreKitBinding.PayNextPurchase();
		board = p.Do("click UI Root/HeroBoard/SelectButton");
		Assert.Contains("- UI Root/HeroBoard/Heroes/Support/LockIcon", board);
		Assert.Contains("Heroes/Support/Icon [Support_icon]\n", board);
		Assert.Contains("SelectButton/Label [text_select]", board);
		Assert.True(GameData.Load().enabledHeroes[3]);
		// Only the bought hero is unlocked; the next slot stays shut.
		Assert.False(GameData.Load().enabledHeroes[4]);
		p.Do("click UI Root/HeroBoard/SelectButton");
		p.Do("click UI Root/HeroBoard/DoneButton");
		Assert.False(Active("UI Root/HeroBoard"));
		// Done saves the selection, so the loaded data holds hero 4.
		Assert.Equal(4, GameData.Load().hero);
	}

	[Fact]
	public void HeroesTwoAndThreeOpenByHeroicWinsOnTheirMaps()
	{
		Play.NewEngine();
		MapSelect.gameData = new GameData();
		// The test keeps the array itself, so its checks see each unlock as soon as a win writes
		// into this same array.
		bool[] heroes = MapSelect.gameData.enabledHeroes;
		Player p = null;
		// The four wins, in order: Heroic on the first map opens nothing, Campaign on
		// LEVEL_UNLOCK_2 opens nothing, Heroic on LEVEL_UNLOCK_3 opens the Engineer and Heroic on
		// LEVEL_UNLOCK_2 opens Recon.
		foreach ((int mode, int level, bool recon, bool engineer) in new[] {
			(MapSelect.HEROIC, 0, false, false), (MapSelect.CAMPAIGN, GameData.LEVEL_UNLOCK_2, false, false),
			(MapSelect.HEROIC, GameData.LEVEL_UNLOCK_3, false, true), (MapSelect.HEROIC, GameData.LEVEL_UNLOCK_2, true, true) }) {
			MapSelect.mode = mode;
			MapSelect.level = level;
			// The level scene is loaded directly, taking its map and mode from the statics set
			// just above.
			p = new Player("defence");
			Assert.Empty(Engine.Errors);
			GameManager.instance.ShowResultBoard(true);
			Assert.Equal(recon, heroes[1]);
			Assert.Equal(engineer, heroes[2]);
		}
		p.Do("load menu");
		p.Do("click UI Root/HeroButton");
		Assert.False(Active("UI Root/HeroBoard/Heroes/Recon/LockIcon"));
		Assert.False(Active("UI Root/HeroBoard/Heroes/Engineer/LockIcon"));
		// In the menu, the lock icons of both heroes opened by wins are hidden, while the unpaid
		// Support stays locked.
		Assert.True(Active("UI Root/HeroBoard/Heroes/Support/LockIcon"));
	}

	[Fact]
	public void UnusedStarsAreTheEarnedOnesAndFriendRewardsLessTheUpgrades()
	{
		Play.NewEngine();
		GameData data = MapSelect.gameData = new GameData();
		// Two stars are already spent on upgrades, yet with 0 stars earned the count shows 0, not
		// a negative number.
		data.upgrades[0] = 2;
		Player p = new Player("menu");
		Assert.Contains("StarText: \"0\"", p.Do("show UI Root/StarText"));
		// With 9 stars earned and 2 spent, the reloaded menu shows 7.
		data.star = 9;
		p.Do("load menu");
		Assert.Contains("StarText: \"7\"", p.Do("show UI Root/StarText"));
		// Two friend reward stars bring the unused count to 9 + 2 - 2 = 9.
		SocialManager.instance.m_iRewardFriendStar = 2;
		Assert.Equal(9, GameData.GetUnusedStar(MapSelect.slot));
	}

	[Fact]
	public void TheEncyclopediaShowsSeenEnemiesAndOpenTowerLevels()
	{
		Player p = Play.Start("menu");
		MapSelect.gameData.encyclopedia.units[1] = true;
		// A value of 3 for the second tower line opens its levels 1 to 3, so button 2/3 shows
		// ranged_3 and button 2/4 is absent.
		MapSelect.gameData.encyclopedia.towers[1] = 3;
		string board = p.Do("click UI Root/EncyclopediaButton");
		string towers = "UI Root/EncyclopediaBoard/TowersBoard", enemies = "UI Root/EncyclopediaBoard/EnemiesBoard";
		Assert.Contains(towers + "/Buttons/2/3/Icon [ranged_3]", board);
		Assert.DoesNotContain("Buttons/2/4/Icon", board);
		Assert.Contains(towers + "/PageText: \"1/2\"", board);
		Assert.Contains("InfoGroup/Name: \"Heavy Gun Turret\"", p.Do("click " + towers + "/Buttons/2/3"));
		// Clicking an absent button changes nothing, so Do returns an empty string.
		Assert.Equal("", p.Do("click " + towers + "/Buttons/2/4"));
		Assert.Contains("Buttons/1/1/Icon [artillery_1]", p.Do("click UI Root/EncyclopediaBoard/NextButton"));

		board = p.Do("click UI Root/EncyclopediaBoard/Buttons/EnemiesButton");
		Assert.False(Active(towers));
		// Only the enemy marked as seen, the Runner at 2/1, is listed; the unseen one at 3/1 is
		// not.
		Assert.Contains(enemies + "/Buttons/2/1/Icon [Runner]", board);
		Assert.DoesNotContain("Buttons/3/1/Icon", board);
		Assert.Contains("Description: \"A scout in light gear who bolts when shot at.\"", p.Do("click " + enemies + "/Buttons/2/1"));
		Assert.Equal("", p.Do("click " + enemies + "/Buttons/3/1"));
		// Going back from the first page wraps to the last, page 4 of 4.
		Assert.Contains("PageText: \"4/4\"", p.Do("click UI Root/EncyclopediaBoard/PrevButton"));
		p.Do("click UI Root/EncyclopediaBoard/Buttons/TowersButton");
		Assert.True(Active(towers));
		Assert.False(Active(enemies));
	}

	[Fact]
	public void TheAchievementsBoardPagesThroughEveryAchievement()
	{
		Player p = Play.Start("menu");
		// Only DARING is completed, so item 2 is lit and item 1 shows the disabled icon with a
		// grey name.
		MapSelect.gameData.achievement.completed[AchievementData.DARING] = true;
		string board = p.Do("click UI Root/AchievementsButton");
		string item = "UI Root/AchievementsBoard/Items/AchievementItem(Clone)";
		Assert.Contains(item + "/Icon [1_disable]", board);
		Assert.Contains(item + "/Name: \"First Kill\" #808080", board);
		Assert.Contains(item + "#2/Icon [2]\n", board);
		Assert.Contains(item + "#2/Name: \"Bold Call\"\n", board);
		Assert.Contains("PageText: \"1/5\"", board);
		// Page button 4 leads to page 5. Item 9 there carries icon 49 and item 10 is hidden, which
		// fits 10 items a page over the first 4 pages.
		board = p.Do("click UI Root/AchievementsBoard/PageButtons/4");
		Assert.Contains("PageText: \"5/5\"", board);
		Assert.Contains(item + "#9/Icon [49_disable]", board);
		Assert.Contains("- " + item + "#10/Icon", board);
		// Next on the last page wraps back to page 1.
		Assert.Contains("PageText: \"1/5\"", p.Do("click UI Root/AchievementsBoard/NextButton"));
		p.Do("click UI Root/AchievementsBoard/CloseButton");
		Assert.False(Active("UI Root/AchievementsBoard"));
	}

	[Fact]
	public void AWinPostsTheScoreTheBoardRanksFriendsAndInvitesGoToTheChosen()
	{
		Player p = Play.Start("menu");
		p.Do("click UI Root/FriendsButton");
		p.Do("click UI Root/InviteFriendsPanel/InviteButton");
		// With no friends there is no one to invite, so no invite is sent.
		Assert.Empty(SocialNetwork.Invites);
		p.Do("click UI Root/InviteFriendsPanel/CloseButton");
		SocialNetwork.Friends.Add(new Friend { Id = "ann", Name = "Ann" });
		SocialNetwork.Friends.Add(new Friend { Id = "bob", Name = "Bob" });
		// Ann holds a score of 1,000,000 on level 1's campaign board before the player's own win
		// is posted.
		SocialNetwork.PostScore("level1_campaign", "ann", 1000000);

		p.Do("click UI Root/MapButtons/1");
		Battle(p);
		WinAndGoBack(p);
		Assert.Contains(SocialNetwork.GetScores("level1_campaign"), s => s.Key == "me" && s.Value > 0);
		string board = p.Do("click UI Root/MapButtons/1");
		string row = "UI Root/BattleBoard/LeaderBoard/FriendScoreDV(Clone)";
		// Ann ranks first, and the player, named "Me", ranks second in red.
		Assert.Contains(row + "/Name: \"Ann\"\n", board);
		Assert.Contains(row + "#2/Rank: \"2\" #FF0000", board);
		Assert.Contains(row + "#2/Name: \"Me\" #FF0000", board);
		// The heroic board has no scores, so Ann's row is removed.
		Assert.Contains("- " + row + "/Name", p.Do("click UI Root/BattleBoard/Modes/Heroic"));

		string item = "UI Root/InviteFriendsPanel/FriendGrid/FriendSelectItem(Clone)#2";
		board = p.Do("click UI Root/FriendsButton");
		Assert.Contains(item + "/Name: \"Bob\"", board);
		// An alpha of 00 hides Bob's check mark; with nothing chosen, inviting sends nothing.
		// Clicking the item shows the check, and the next invite goes to Bob alone.
		Assert.Contains(item + "/Check [check] #FFFFFF00", board);
		p.Do("click UI Root/InviteFriendsPanel/InviteButton");
		Assert.Empty(SocialNetwork.Invites);
		Assert.Contains(item + "/Check [check]\n", p.Do("click " + item));
		p.Do("click UI Root/InviteFriendsPanel/InviteButton");
		Assert.Equal(new[] { "bob" }, SocialNetwork.Invites);
	}

	[Fact]
	public void SoundsPlayAtMostThreeOfAClipAndALeakVibratesOnlyWhenSet()
	{
		Player p = Play.Start("menu");
		p.Do("click UI Root/MapButtons/1");
		Battle(p);
		GameManager.instance.PlaySound("SFX/Tower/test", Vector3.zero);
		p.Do("load defence");
		p.Do("click UI Root/Instruction/SkipButton");
		GameManager gm = GameManager.instance;
		Transform sounds = gm.audioManager;
		int before = sounds.childCount;
		// Four plays of the same clip add only three sound objects.
		for(int i = 0; i < 4; i++) {
			gm.PlaySound("SFX/Tower/test", Vector3.zero);
		}
		Assert.Equal(before + 3, sounds.childCount);
		// With sound off, another clip adds no object at all.
		Options.options.sound = false;
		gm.PlaySound("SFX/Tower/other", Vector3.zero);
		Assert.Equal(before + 3, sounds.childCount);

		Play.CallWave(p);
		p.Do("wait 1");
		Enemy enemy = gm.enemyGroup.GetComponentInChildren<Enemy>();
		gm.OnLostEnemy(enemy);
		// Vibrate is off by default, so a leak does not vibrate; after it is turned on, one leak
		// gives one vibration.
		Assert.Equal(0, Handheld.vibrations);
		Options.options.vibrate = true;
		gm.OnLostEnemy(enemy);
		Assert.Equal(1, Handheld.vibrations);
	}

	[Fact]
	public void TheMenuTurnsButtonSoundsAndMusicByTheOptions()
	{
		Player p = Play.Start("menu");
		p.Do("wait 0.2");
		GameObject root = Player.Find("UI Root");
		// Sound and music start on and vibrate starts off, so every button sound and the root's
		// audio source are enabled.
		Assert.True(Options.options.sound && Options.options.music && !Options.options.vibrate);
		Assert.All(root.GetComponentsInChildren<UIButtonSound>(true), b => Assert.True(b.enabled));
		Assert.True(root.GetComponent<AudioSource>().enabled);
		p.Do("click UI Root/HeroButton");
		// Opening the hero room logs an analytics event.
		Assert.Equal("view hero room", EasyAnalytics.Instance.Events.Last());

		Options.options.sound = Options.options.music = false;
		// The Loading scene goes on to nextScene, here the menu; after 0.3 s it is gone and the
		// menu follows the options just turned off.
		Loading.nextScene = "menu";
		p.Do("load Loading");
		p.Do("wait 0.3");
		// nextScene is static, so it is moved off the menu once the load is done.
		Loading.nextScene = "defence";
		root = Player.Find("UI Root");
		Assert.Null(Player.Find("Loading"));
		Assert.All(root.GetComponentsInChildren<UIButtonSound>(true), b => Assert.False(b.enabled));
		Assert.False(root.GetComponent<AudioSource>().enabled);
	}

	[Fact]
	public void TheGameIsSavedOnQuitAndLevelEndAndARestartLoadsIt()
	{
		Player p = Play.Start("menu");
		p.Do("click UI Root/MapButtons/1");
		Battle(p);
		// The win is saved at the end of the level without a quit, so after a restart map 2 is
		// open with 3 stars on map 1.
		GameManager.instance.ShowResultBoard(true);
		p = Restart();
		Assert.Contains("MapButtons/2 [map_open]", p.Do("show UI Root/MapButtons/2"));
		Assert.Equal(3, MapSelect.gameData.maps[0].star);

		p.Do("click UI Root/HeroButton");
		// This click deselects the hero, as in the hero board test, so the restarted game shows
		// hero 0.
		p.Do("click UI Root/HeroBoard/SelectButton");
		MapSelect.gameData.achievement.completed[AchievementData.FIRST_BLOOD] = true;
		// Quitting saves the deselected hero and the achievement set just above, and the restart
		// reads both back.
		Engine.Quit();
		p = Restart();
		Assert.Equal(0, MapSelect.gameData.hero);
		Assert.Contains("AchievementItem(Clone)/Icon [1]\n", p.Do("click UI Root/AchievementsButton"));
	}

	[Fact]
	public void StarsWonBuyATechUpgradeInItsOrderAndItActsInTheNextLevel()
	{
		Player p = Play.Start("menu");
		p.Do("click UI Root/MapButtons/1");
		Battle(p);
		WinAndGoBack(p);
		string tree = "UI Root/TechTreeBoard/";
		// The 3-star win leaves 3 stars to spend in the tech tree.
		Assert.Contains(tree + "StarText: \"3\"", p.Do("click UI Root/TechButton"));
		p.Do("click " + tree + "Trees/ranged/2");
		// The second ranged upgrade cannot be bought before the first, so the purchase changes
		// nothing.
		Assert.Equal("", p.Do("click " + tree + "BuyButton"));
		string chosen = p.Do("click " + tree + "Trees/ranged/1");
		Assert.Contains("Name: \"Long Barrels\"", chosen);
		Assert.Contains("Description: \"Gun towers get +2 range.\"", chosen);
		Assert.Equal("1", Play.Text(tree + "Cost"));
		string bought = p.Do("click " + tree + "BuyButton");
		Assert.Contains(tree + "Trees/ranged/1 [tech_ranged_1]\n", bought);
		// Buying the first upgrade for 1 star lights it and drops both star counts from 3 to 2.
		Assert.Contains(tree + "StarText: \"2\"", bought);
		Assert.Contains("UI Root/StarText: \"2\"", bought);
		// The upgrade level is saved at once under the ranged tech id.
		Assert.Equal(1, GameData.Load().upgrades[UnitConfig.GetTechIdByName("ranged")]);

		p.Do("click " + tree + "CloseButton");
		Assert.False(Active("UI Root/TechTreeBoard"));
		p.Do("click UI Root/MapButtons/1");
		Battle(p);
		p.Do("click UI Root/Instruction/SkipButton");
		Play.Build(p, "tap -36 24", "Ranged");
		p.Do("wait 4");
		// The base range of 28 plus the +2 from Long Barrels gives the new tower a range of 30.
		Assert.Equal(28 + 2, GameManager.instance.buildingGroup.GetComponentInChildren<Tower>().GetRange());
	}

	[Fact]
	public void ATechUpgradeIsRefusedWithoutStarsEnough()
	{
		Player p = Play.Start("menu");
		p.Do("click UI Root/TechButton");
		p.Do("click UI Root/TechTreeBoard/Trees/energy/1");
		// With no stars earned, the energy upgrade cannot be paid for, so nothing changes and its
		// level stays 0.
		Assert.Equal("", p.Do("click UI Root/TechTreeBoard/BuyButton"));
		Assert.Equal(0, MapSelect.gameData.upgrades[UnitConfig.GetTechIdByName("energy")]);
	}
}
