/*
 * round-trips GameData through PlayerPrefs. One test saves with GameData.Save and reads back with
 * Load; the other writes an unencrypted save straight under the "data" key to see what Load keeps.
 * xUnit builds a new instance for each test, so Play.NewEngine() in the constructor runs before
 * every one. The assembly-wide attribute runs tests one at a time, since they share static state
 * such as PlayerPrefs.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameDataTests
{
	public GameDataTests()
	{
		Play.NewEngine();
	}

	[Fact]
	public void SavedDataIsEncryptedAndLoadsBack()
	{
		GameData data = new GameData();
		data.star = 7;
		data.hero = 3;
		data.difficult = MapSelect.HARD;
		data.maps[0].star = 3;
		data.maps[1].enabled = true;
		data.maps[1].heroic = 2;
		data.upgrades[2] = 1;
		data.enabledHeroes[4] = true;
		data.skills[2] = "Overcharge";
		data.achievement.completed[AchievementData.DARING] = true;
		data.achievement.enemiesCount = 12;
		data.encyclopedia.units[3] = true;
		GameData.Save(data);

		string stored = PlayerPrefs.GetString("data");
		// the stored text hides the key name while its decrypted form shows it, so Save writes the
		// JSON only in encrypted form.
		Assert.DoesNotContain("enabledHeroes", stored);
		Assert.Contains("enabledHeroes", GameData.Decrypt(stored));

		GameData loaded = GameData.Load();
		Assert.Equal(7, loaded.star);
		Assert.Equal(3, loaded.hero);
		Assert.Equal(MapSelect.HARD, loaded.difficult);
		Assert.Equal(3, loaded.maps[0].star);
		Assert.True(loaded.maps[1].enabled);
		Assert.Equal(2, loaded.maps[1].heroic);
		// map 2 was never touched and must come back disabled.
		Assert.False(loaded.maps[2].enabled);
		Assert.Equal(1, loaded.upgrades[2]);
		Assert.True(loaded.enabledHeroes[4]);
		Assert.Equal("Overcharge", loaded.skills[2]);
		Assert.True(loaded.achievement.completed[AchievementData.DARING]);
		Assert.Equal(12, loaded.achievement.enemiesCount);
		Assert.True(loaded.encyclopedia.units[3]);
	}

	[Fact]
	public void AnOldPlainSaveLosesTheBoughtHeroesAndSkills()
	{
		GameData old = new GameData();
		old.star = 4;
		for(int i = 0; i < GameData.HERO_COUNT; i++) {
			old.enabledHeroes[i] = true;
		}
		old.skills[2] = "Overcharge";
		old.skills[3] = "MobilTurret";
		PlayerPrefs.SetString("data", MiniJSON.Json.Serialize(old.ToDictionary()));

		// the plain save keeps star but not what was bought: heroes 3 to 5 drop to false while
		// hero 2 stays true, skill 1 comes back as "Bombard", and skills 2 and 3 come back as
		// null, whatever the old save held.
		GameData loaded = GameData.Load();
		Assert.Equal(4, loaded.star);
		Assert.True(loaded.enabledHeroes[2]);
		Assert.False(loaded.enabledHeroes[3]);
		Assert.False(loaded.enabledHeroes[4]);
		Assert.False(loaded.enabledHeroes[5]);
		Assert.Equal("Bombard", loaded.skills[1]);
		Assert.Null(loaded.skills[2]);
		Assert.Null(loaded.skills[3]);
	}
}
