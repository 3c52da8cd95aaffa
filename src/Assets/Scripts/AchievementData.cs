/*
 * Holds the player's achievement progress: a completion flag for each achievement, indexed by the
 * named static constants, a level for each of four towers, and counters of in-game actions. It
 * converts to and from MiniJSON in two forms. ToString and the string constructor carry only the
 * flags and tower levels. ToDictionary and SetDictionary also carry every counter. The static
 * per-match counters are shared by all instances, and none of the conversions reads or writes
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MiniJSON;

[Serializable]
public class AchievementData
{
	/// <summary>
	/// Each of these values picks a slot in completed, so every one must stay below
	/// ACHIEVEMENT_COUNT; the highest, 48, fits the 49-slot array.
	/// </summary>
	public static int FIRST_BLOOD = 0;

	public bool[] completed;
	public static int DARING = 1;
	public static int CONSTRUCTION = 2;
	
	public static int BLOOD_LUST = 3;
	public static int ARMAGEDON = 4;
	public static int HOME_IMPROVEMENT = 5;
	public static int STARRY = 6;
	public static int WHATS_THAT = 7;
	
	public static int SUPPER_MARIO = 8;
	public static int NUTS_AND_BOLTS = 9;
	public static int HERO_RECON = 10;
	public static int ENGINEER = 11;
	public static int IS_HE_DEAD = 12;
	public static int HERO_ENGINEER = 13;
	public static int SLAYER = 14;
	public static int DEATH_FROM_ABOVE = 15;
	public static int TACTICIAN = 16;
	public static int SKYFALL = 17;
	public static int SUPER_STAR = 18;
	public static int THE_ARCHITECT = 19;
	public static int THIS_IS_THE_END = 20;
	public static int TERMINATOR = 21;

	public static int DIE_HARD = 22;
	public static int G_I_JOE = 23;
	
	public static int CANNON_FODDER = 24;
	public static int FEARLESS = 25;
	public static int REAL_ESTATE = 26;
	
	public static int INDECSIVE = 27;
	public static int SPECIAL_LIST = 28;
	
	public static int HEAD_SHOT = 29;
	public static int TOXICITY = 30;
	
	public static int ENTANGLED = 31;
	public static int DUST_TO_DUST = 32;
	
	public static int BEAM_ME_UP_SCOTTY = 33;
	public static int SHEPHERED = 34;
	
	public static int ELEMENTALIST = 35;
	public static int AXE_RAIN = 36;
	
	public static int ENTERTAINED = 37;
	public static int MEDIC = 38;
	
	public static int HOLY_CHORUS = 39;
	
	public static int ROCKETEER = 40;
	public static int CLUSTERED = 41;
	public static int ENERGY_NETWORK = 42;
	public static int AC_DC = 43;
	public static int GREAT_DEFENDER = 44;
	public static int HEROIC_DEFENDER = 45;
	public static int IRON_DEFENDER = 46;
	public static int CHAMPION_OF_LINIREA = 47;
	public static int LEGEND_OF_LINIREA = 48;

	/// <summary>
	/// Static, so these counters belong to the class rather than to any saved instance.
	/// </summary>
	public static int bombardInMatchCount = 0;
	public static int incommingMatchCount = 0;
	public static int sellTowerMatchCount = 0;
	public static int shinobiKillMatchCount = 0;
	public static int teslaMatchCount = 0;

	public int[] towersLevel;
	
	public int enemiesCount = 0;
	public int towerCount = 0;
	public int incommingCount = 0;
	public int bossCount = 0;
	public int bombardCount = 0;
	public int moveBarrack = 0;
	public int regenAlly = 0;
	public int allyUnitCount = 0;
	public int deadAllyCount = 0;
	public int highLevelTower = 0;
	
	public int headShotCount = 0;
	public int entrapCount = 0;
	public int deathRayCount = 0;
	public int burnAmmoCount = 0;
	public int teleportCount = 0;
	public int empCount = 0;
	public int oamCount = 0;
	public int highAimCount = 0;
	public int healDrakeHealth = 0;
	
	public int useSplashCount = 0;
	public int useRocketCount = 0;
	public int useClusterCount = 0;
	public int overChargeCount = 0;
	
	public int campaignCount = 0;
	public int heroicCount = 0;
	public int ironCount = 0;

	/// <summary>
	/// Sets the length of completed in every constructor and in SetDictionary; a loaded list longer
	/// than this throws an index error when copied.
	/// </summary>
	public static int ACHIEVEMENT_COUNT = 49;

	public AchievementData ()
	{
		completed = new bool[AchievementData.ACHIEVEMENT_COUNT];
		towersLevel = new int[4];
	}

	/// <summary>
	/// Restores only completed and towersLevel, from JSON as written by ToString, and every counter
	/// stays 0. MiniJSON returns arrays as List&lt;object&gt; and integers as long, hence the
	/// double cast. A shorter list leaves the trailing slots false or 0, and a missing key throws
	/// KeyNotFoundException.
	/// </summary>
	public AchievementData(string jsonStr)
	{
		completed = new bool[AchievementData.ACHIEVEMENT_COUNT];
		towersLevel = new int[4];

		var dict = Json.Deserialize(jsonStr) as Dictionary<string, object>;

		var completeds = dict["completed"] as List<object>;
		for(int i = 0; i < completeds.Count; ++i)
		{
			completed[i] = (bool)completeds[i];
		}

		var levels = dict["towersLevel"] as List<object>;
		for(int i = 0; i < levels.Count; ++i)
		{
			towersLevel[i] = (int)(long)levels[i];
		}
	}

	public Dictionary<string, object> ToDictionary()
	{
		// Each list is added before it is filled; the dictionary holds the same list reference, so
		// the later Add calls still show up in it.
		var dict = new Dictionary<string, object>();

		var completeds = new List<bool>();
		dict.Add("completed", completeds);
		foreach(var t in completed)
		{
			completeds.Add(t);
		}

		var levels = new List<int>();
		dict.Add("towersLevel", levels);
		foreach(var t in towersLevel)
		{
			levels.Add(t);
		}

		// Counters are stored here as boxed int; after a JSON round trip MiniJSON hands them back
		// as long, the form SetDictionary reads.
		dict["enemiesCount"] = enemiesCount;
		dict["towerCount"] = towerCount;
		dict["incommingCount"] = incommingCount;
		dict["bossCount"] = bossCount;
		dict["bombardCount"] = bombardCount;
		dict["moveBarrack"] = moveBarrack;
		dict["regenAlly"] = regenAlly;
		dict["allyUnitCount"] = allyUnitCount;
		dict["deadAllyCount"] = deadAllyCount;
		dict["highLevelTower"] = highLevelTower;
		
		dict["headShotCount"] = headShotCount;
		dict["entrapCount"] = entrapCount;
		dict["deathRayCount"] = deathRayCount;
		dict["burnAmmoCount"] = burnAmmoCount;
		dict["teleportCount"] = teleportCount;
		dict["empCount"] = empCount;
		dict["oamCount"] = oamCount;
		dict["highAimCount"] = highAimCount;
		dict["healDrakeHealth"] = healDrakeHealth;
		
		dict["useSplashCount"] = useSplashCount;
		dict["useRocketCount"] = useRocketCount;
		dict["useClusterCount"] = useClusterCount;
		dict["overChargeCount"] = overChargeCount;
		
		dict["campaignCount"] = campaignCount;
		dict["heroicCount"] = heroicCount;
		dict["ironCount"] = ironCount;

		return dict;
	}

	/// <summary>
	/// Reads the form ToDictionary writes, but only after it has been through JSON: every counter
	/// key must be present and boxed as long, because unboxing with (long) does not accept a boxed
	/// int. The arrays are reallocated first, so a shorter stored list leaves the later slots false
	/// or 0 rather than keeping old values.
	/// </summary>
	public void SetDictionary (Dictionary<string, object> data)
	{
		completed = new bool[AchievementData.ACHIEVEMENT_COUNT];
		towersLevel = new int[4];

		var completeds = data["completed"] as List<object>;
		for(int i = 0; i < completeds.Count; ++i)
		{
			completed[i] = (bool)completeds[i];
		}
		
		var levels = data["towersLevel"] as List<object>;
		for(int i = 0; i < levels.Count; ++i)
		{
			towersLevel[i] = (int)(long)levels[i];
		}

		enemiesCount = (int)(long)data["enemiesCount"];
		towerCount = (int)(long)data["towerCount"];
		incommingCount = (int)(long)data["incommingCount"];
		bossCount = (int)(long)data["bossCount"];
		bombardCount = (int)(long)data["bombardCount"];
		moveBarrack = (int)(long)data["moveBarrack"];
		regenAlly = (int)(long)data["regenAlly"];
		allyUnitCount = (int)(long)data["allyUnitCount"];
		deadAllyCount = (int)(long)data["deadAllyCount"];
		highLevelTower = (int)(long)data["highLevelTower"];
		
		headShotCount = (int)(long)data["headShotCount"];
		entrapCount = (int)(long)data["entrapCount"];
		deathRayCount = (int)(long)data["deathRayCount"];
		burnAmmoCount = (int)(long)data["burnAmmoCount"];
		teleportCount = (int)(long)data["teleportCount"];
		empCount = (int)(long)data["empCount"];
		oamCount = (int)(long)data["oamCount"];
		highAimCount = (int)(long)data["highAimCount"];
		healDrakeHealth = (int)(long)data["healDrakeHealth"];
		
		useSplashCount = (int)(long)data["useSplashCount"];
		useRocketCount = (int)(long)data["useRocketCount"];
		useClusterCount = (int)(long)data["useClusterCount"];
		overChargeCount = (int)(long)data["overChargeCount"];
		
		campaignCount = (int)(long)data["campaignCount"];
		heroicCount = (int)(long)data["heroicCount"];
		ironCount = (int)(long)data["ironCount"];
	}

	/// <summary>
	/// Writes the same two keys the string constructor reads, so this output can be passed straight
	/// back to it; the counters are left out and come back as 0.
	/// </summary>
	public override string ToString ()
	{
		var dict = new Dictionary<string, object>();

		var completeds = new List<bool>();
		dict.Add("completed", completeds);
		foreach(var t in completed)
		{
			completeds.Add(t);
		}
		
		var levels = new List<int>();
		dict.Add("towersLevel", levels);
		foreach(var t in towersLevel)
		{
			levels.Add(t);
		}
		
		return Json.Serialize(dict);
	}
}
