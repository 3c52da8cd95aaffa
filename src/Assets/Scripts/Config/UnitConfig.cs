/*
 * Loads game balance data from JSON text assets into static sections and offers typed lookups for
 * units, towers, barracks, upgrades, heroes, skills, scores, maps and achievements. LoadConfig
 * must run first: it parses every TextAsset found under the UnitConfig resources path, fills the
 * section fields and builds enemyNames, which the unit id and name conversions use.
 * UpdateUpgradeConfig turns the player's unlocked upgrade levels into percentage discounts per
 * tech name, stored in buildCost and specialCost, and the tower, barrack and special-skill cost
 * getters apply them. UpdateGameDifficulty likewise sets healthRate from the saved difficulty.
 * MiniJSON returns integers as long and fractions as double, so getters cast through those types
 * before narrowing.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class UnitConfig  {

	/// <summary>
	/// Top-level JSON sections, keyed by entry name; each stays null until a loaded file contains
	/// that section.
	/// </summary>
	private static Dictionary<string,object> units;
	private static Dictionary<string,object> barracks;
	private static Dictionary<string,object> towers;
	private static Dictionary<string,object> unitSkills;
	private static Dictionary<string,object> upgrades;
	private static Dictionary<string,object> heroes;
	private static Dictionary<string,object> skills;
	private static Dictionary<string,object> scores;
	private static List<object> maps;
	private static List<object> achievements;

	/// <summary>
	/// Order matters: UpdateUpgradeConfig reads the player's upgrade level for each tech from the
	/// same position in gameData.upgrades, and GetTechIdByName returns these positions.
	/// </summary>
	public static string[] TECH_TREES={"ranged","barrack","energy","artillery",
										"shocktroop","bombard","overcharge","mobilturret"};

	public static string[] BOSS_NAME = {"Destroyer","Siniter","Hellion","RedTitan","RedBattleShip","Kraken"};

	/// <summary>
	/// Values that bullettype fields in the JSON are compared against; a missing field counts as
	/// BULLET_NORMAL.
	/// </summary>
	public const int BULLET_NORMAL=0;
	public const int BULLET_PROJECT_TILE=2;
	public const int BULLET_BEEM=1;
	public const int ENEMY_COUNT=41;
	public static bool loaded=false;	

	public const float EASY_RATE=0.8f;
	public const float NORMAL_RATE=1.0f;
	public const float HARD_RATE=1.2f;


	/// <summary>
	/// Percentage discounts per tech name, rebuilt by UpdateUpgradeConfig; a value of 10 makes
	/// costs 90% of their base.
	/// </summary>
	public static Dictionary<string,int> buildCost=new Dictionary<string, int>();
	public static Dictionary<string,int> specialCost=new Dictionary<string, int>();

	/// <summary>
	/// Set from the saved difficulty by UpdateGameDifficulty and starts at the normal rate.
	/// </summary>
	public static float healthRate=NORMAL_RATE;

	public static void LoadConfig()
	{
		// Every asset under the path is scanned and anything that is not a TextAsset is ignored.
		// If two files hold the same section, the file processed later replaces the earlier one
		// wholesale instead of merging with it.
		Object[] mFiles= Resources.LoadAll("UnitConfig");
		for(int cI=0;cI<mFiles.Length;cI++)
		{
			if(mFiles[cI] is TextAsset)
			{
				string content=mFiles[cI].ToString();
				// The cast yields null if a file's root is not a JSON object, and the ContainsKey
				// call below would then throw.
				Dictionary<string,object> jsonObj=Json.Deserialize(content) as Dictionary<string,object>;
				if(jsonObj.ContainsKey("units"))
				{
					units=jsonObj["units"] as Dictionary<string,object>;
				}
				if(jsonObj.ContainsKey("barracks"))
				{
					barracks=jsonObj["barracks"] as Dictionary<string,object>;
				}

				if(jsonObj.ContainsKey("towers"))
				{
					towers=jsonObj["towers"] as Dictionary<string,object>;
				}

				if(jsonObj.ContainsKey("unitskills"))
				{
					unitSkills=jsonObj["unitskills"] as Dictionary<string,object>;
				}

				if(jsonObj.ContainsKey("upgrades"))
				{
					upgrades=jsonObj["upgrades"] as Dictionary<string,object>;
				}

				if(jsonObj.ContainsKey("heroes"))
				{
					heroes=jsonObj["heroes"] as Dictionary<string,object>;
				}

				if(jsonObj.ContainsKey("skills"))
				{
					skills=jsonObj["skills"] as Dictionary<string,object>;
				}

				if(jsonObj.ContainsKey("scores"))
				{
					scores=jsonObj["scores"] as Dictionary<string,object>;
				}

				if(jsonObj.ContainsKey("maps"))
				{
					maps=jsonObj["maps"] as List<object>;
				}

				if(jsonObj.ContainsKey("achievements"))
				{
					achievements=jsonObj["achievements"] as List<object>;
					// Entries without a value key stay 0 in achievementValue, while
					// GetAchievementValue reads the JSON directly and throws for them.
					achievementValue=new int[achievements.Count];
					for(int i=0;i<achievements.Count;i++)
					{
						Dictionary<string,object> obj=achievements[i] as Dictionary<string,object>;
						if(obj.ContainsKey("value"))
						{
							// MiniJSON stores whole numbers as long, so unboxing straight to int
							// would throw; the long unbox comes first.
							achievementValue[i]=(int)(long)obj["value"];
						}
					}
				}
			}
		}
		loaded=true;
		// Runs after all files are read, so the units section must exist in at least one file or
		// this line throws. A unit's id is its position in this copied key list.
		string[] keys=new string[units.Count];
		units.Keys.CopyTo(keys,0);
		enemyNames=new List<string>(keys);

	}	

	public static int GetUnitIdByName(string name)
	{
		// Returns -1 for a name not in the units section.
		return enemyNames.IndexOf(name);
	}

	public static string GetUnitNameById(int id)
	{
		// An id outside 0..count-1 throws instead of returning null.
		return enemyNames[id];
	}

	/// <summary>
	/// Returns the index in TECH_TREES, for example "energy" gives 2. An unknown name gives
	/// TECH_TREES.Length, which is 8, one past the last valid index.
	/// </summary>
	public static int GetTechIdByName(string name)
	{
		int i=0;
		foreach(string techName in TECH_TREES)
		{
			if(techName==name)
			{
				return i;
			}
			i++;
		}
		return i;
	}

	public static List<object> GetMapConfig()
	{
		return maps;
	}

	public static Dictionary<string,object> GetScoresConfig()
	{
		return scores;
	}

	public static int GetScore(string type)
	{
		// Throws if the type is missing from the scores section.
		return(int)(long)scores[type];
	}

	public static List<string> enemyNames;


	/// <summary>
	/// Recomputes the discounts from scratch on every call, so it should run again whenever the
	/// player's upgrade levels change. Only the highest unlocked level that defines a key counts;
	/// levels are not summed. For example, with levels[index]=2 and buildcost 5 at level 0 and 10
	/// at level 1, buildCost becomes 10.
	/// </summary>
	public static void UpdateUpgradeConfig()
	{
		int index=0;
		foreach(string techName in TECH_TREES)
		{
			if(!buildCost.ContainsKey(techName))
			{
				buildCost.Add(techName,0);
			}
			if(!specialCost.ContainsKey(techName))
			{
				specialCost.Add(techName,0);
			}
			int[] levels=MapSelect.gameData.upgrades;
			// Each tech's upgrade list needs at least TECH_LEVEL_MAX entries, because the loop
			// below indexes it up to that bound.
			List<object> configs=GetUpgradeConfig(techName);
			buildCost[techName]=0;
			specialCost[techName]=0;
			for(int i=0;i<GameData.TECH_LEVEL_MAX;i++)
			{
				// Levels below the player's stored count for this tech are unlocked; a stored 0
				// leaves both discounts at 0.
				bool enable=i<levels[index];
				Dictionary<string,object> config=configs[i] as Dictionary<string,object>;
				if(enable && config.ContainsKey("buildcost"))
				{
					int cost=(int)(long)config["buildcost"];
					buildCost[techName]=cost;
				}

				if(enable && config.ContainsKey("specialcost"))
				{
					int cost=(int)(long)config["specialcost"];
					specialCost[techName]=cost;
				}
			}
			index++;


		}
	}

	public static string GetBossName(int id)
	{
		// Indexes BOSS_NAME directly, so ids run 0..5 and anything else throws.
		return BOSS_NAME[id];
	}


	public static void UpdateGameDifficulty()
	{
		// A value matching none of the three constants leaves healthRate at whatever it was
		// before.
		int difficult=MapSelect.gameData.difficult;
		if(difficult==MapSelect.EASY)
		{
			healthRate=EASY_RATE;
		}

		if(difficult==MapSelect.NORMAL)
		{
			healthRate=NORMAL_RATE;
		}

		if(difficult==MapSelect.HARD)
		{
			healthRate=HARD_RATE;
		}

	}

	public static Dictionary<string,object> GetUnitConfig(string name)
	{
		// An unknown name throws KeyNotFoundException. Null comes back only when the entry is not
		// a JSON object, and only that case reaches the -1 branches in the unit getters below.
		return units[name] as Dictionary<string,object>;
	}

	public static Dictionary<string,object> GetBarrackConfig(string name)
	{
		// Unlike units, an unknown barrack or tower name returns null, which lets callers try one
		// section and fall back to the other.
		if(barracks.ContainsKey(name))
		{
			return barracks[name] as Dictionary<string,object>;
		}
		return null;
	}

	public static Dictionary<string,object> GetTowerConfig(string name)
	{
		if(towers.ContainsKey(name))
		{
			return towers[name] as Dictionary<string,object>;
		}
		return null;
	}

	public static Dictionary<string,object> GetBuildingDisplay(string name)
	{

		// Towers are checked first, so a name present in both sections uses the tower entry.
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			config=GetBarrackConfig(name);
		}
		return config["display"] as Dictionary<string,object>;
	}

	public static Dictionary<string,object> GetTowerDisplay(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		// No null check, so a non-tower name throws here; GetBuildingDisplay accepts either kind.
		return config["display"] as Dictionary<string,object>;
	}


	public static Dictionary<string,object> GetBarrackDisplay(string name)
	{
		Dictionary<string,object> config=GetBarrackConfig(name);
		return config["display"] as Dictionary<string,object>;
	}




	public static List<object> GetUpgradeConfig(string name)
	{
		// Each tech maps to a list indexed by upgrade level starting at 0.
		if(upgrades.ContainsKey(name))
		{
			return upgrades[name] as List<object>;
		}
		return null;
	}

	public static Dictionary<string,object> GetUnitDisplay(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		return config["display"] as Dictionary<string,object>;		
	}

	public static string GetUnitDisplayName(string name)
	{
		Dictionary<string,object> display=GetUnitDisplay(name);
		return (string)display["name"];
	}

	public static bool IsUnitExist(string name)
	{
		return units.ContainsKey(name);		
	}

	/// <summary>
	/// The -1, 0 and false fallbacks in the unit getters below mark an entry that is not a JSON
	/// object; required keys such as health, damage or speed still throw if absent.
	/// </summary>
	public static int GetUnitHealth(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			long value= (long) config["health"];
			return (int)value;
		}
	}

	public static int GetUnitDamageMin(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			Dictionary<string,object> damage=config["damage"] as Dictionary<string,object>;
			return (int) (long)damage["min"];
		}
	}

	public static int GetUnitDamageMax(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			Dictionary<string,object> damage=config["damage"] as Dictionary<string,object>;
			return (int) (long)damage["max"];
		}
	}


	public static float GetUnitRof(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1f;
		}
		else
		{
			// rof is read as a double, so writing it as a whole number in the JSON makes this cast
			// throw.
			return (float) (double) config["rof"];
		}		
	}


	public static int GetUnitRange(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			return (int)(long) config["range"];
		}
	}

	/// <summary>
	/// Optional keys return a default when absent: aoe and fly fall back to 0 and false, size to 2,
	/// bullet to -1, and bullettype to BULLET_NORMAL.
	/// </summary>
	public static int GetUnitAoe(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return 0;
		}
		else
		{

			if(config.ContainsKey("aoe"))
			{
				return (int)(long) config["aoe"];
			}
			else
			{
				return 0;
			}
		}
	}



	public static int GetUnitSize(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return 2;
		}
		else
		{
			
			if(config.ContainsKey("size"))
			{
				
				return (int)(long) config["size"];
			}
			else
			{
				return 2;
			}
		}
	}

	public static int GetUnitSpeed(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			return (int)(long) config["speed"];
		}
	}

	public static bool GetUnitFly(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return false;
		}
		else
		{
			if(config.ContainsKey("fly"))
			{
				return (bool) config["fly"];
			}
			return false;
		}
	}

	public static int GetUnitArmor(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			return (int)(long) config["armor"];
		}
	}

	public static int GetUnitResist(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			return (int)(long) config["resist"];
		}
	}

	/// <summary>
	/// These two attack lookups have no fallback; both the attack object and the requested flag
	/// must be present.
	/// </summary>
	public static bool IsUnitAttackGround(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		Dictionary<string,object> attack=config["attack"] as Dictionary<string,object>;
		return (bool) attack["ground"];
	}

	public static bool IsUnitAttackAir(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		Dictionary<string,object> attack=config["attack"] as Dictionary<string,object>;
		return (bool) attack["air"];
	}

	public static int GetUnitLive(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			return (int)(long) config["live"];
		}
	}

	public static int GetUnitBounty(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			return (int)(long) config["bounty"];
		}
	}

	public static int GetUnitBullet(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			if(config.ContainsKey("bullet"))
			{
				return (int)(long) config["bullet"];	
			}
			return -1;
		}
	}


	public static int GetUnitBulletType(string name)
	{
		Dictionary<string,object> config=GetUnitConfig(name);
		if(config==null)
		{
			return BULLET_NORMAL;
		}
		else
		{
			if(config.ContainsKey("bullettype"))
			{
				return (int)(long) config["bullettype"];	
			}

			return BULLET_NORMAL;
		}
	}


	public static int GetBarrackCost(string name)
	{
		Dictionary<string,object> config=GetBarrackConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			float _costRate=1f;
			// Example: a base cost of 75 with a 10% barrack discount gives a rate of 0.9, and 67.5
			// floors to 67.
			if(buildCost.ContainsKey("barrack"))
			{
				_costRate=1-buildCost["barrack"]/100f;
			}
			return Mathf.FloorToInt((int)(long) config["cost"]*_costRate);
		}
	}

	public static string GetBarrackUnit(string name)
	{
		Dictionary<string,object> config=GetBarrackConfig(name);
		if(config==null)
		{
			return null;
		}
		else
		{
			return (string)config["unit"];
		}
	}

	public static int GetBarrackRespawn(string name)
	{
		Dictionary<string,object> config=GetBarrackConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			return (int)(long) config["respawn"];
		}
	}

	public static int GetBarrackRange(string name)
	{
		Dictionary<string,object> config=GetBarrackConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			return (int)(long) config["range"];
		}
	}

	public static int GetTowerCost(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			// Towers are discounted by the tech their building type maps to through GetTechName,
			// not by their own name.
			int buildingType=Building.GetBuildingType(name);
			string techName=GetTechName(buildingType);
			float _costRate=1f;
			if(buildCost.ContainsKey(techName))
			{
				_costRate=1-buildCost[techName]/100f;
			}
			return Mathf.FloorToInt((long) config["cost"]*_costRate);
		}
	}



	public static int GetTowerDamageMax(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			Dictionary<string,object> damage=config["damage"] as Dictionary<string,object>;
			return (int) (long)damage["max"];
		}
	}

	public static int GetTowerDamageMin(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			Dictionary<string,object> damage=config["damage"] as Dictionary<string,object>;
			return (int) (long)damage["min"];
		}
	}		

	/// <summary>
	/// Towers without a target key hit one target.
	/// </summary>
	public static int GetTowerTargetCount(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			return 1;
		}
		else
		{
			if(config.ContainsKey("target"))
			{
				return (int)(long) config["target"];
			}
			return 1;
		}
	}

	public static int GetTowerWeaken(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			return 0;
		}
		else
		{
			if(config.ContainsKey("weaken"))
			{
				return (int)(long) config["weaken"];
			}
			return 0;
		}
	}


	public static int GetTowerRange(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			return (int)(long) config["range"];
		}
	}		


	public static float GetTowerRof(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			return -1f;
		}
		else
		{
			return (float) (double) config["rof"];
		}		
	}		

	public static bool IsTowerAttackGround(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		Dictionary<string,object> attack=config["attack"] as Dictionary<string,object>;
		return (bool) attack["ground"];
	}

	public static bool IsTowerAttackAir(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		Dictionary<string,object> attack=config["attack"] as Dictionary<string,object>;
		return (bool) attack["air"];
	}


	/// <summary>
	/// Unlike GetUnitAoe, a tower with no aoe key throws instead of returning 0.
	/// </summary>
	public static int GetTowerAoe(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			return -1;
		}
		else
		{
			return (int)(long) config["aoe"];
		}		
	}			



	public static int GetTowerBulletType(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			return BULLET_NORMAL;
		}
		else if(!config.ContainsKey("bullettype"))
		{
			return BULLET_NORMAL;			
		}
		else
		{
			return (int)(long) config["bullettype"];
		}		
	}		

	public static int GetTowerDamageType(string name)
	{
		// Needs no config entry; only the building type decides, and energy buildings deal magic
		// damage while all others deal physical damage.
		int buildingType=Building.GetBuildingType(name);
		if(buildingType==Building.BUILDING_ENERGY)
		{
			return DAMAGE_MAGIC;
		}
		return DAMAGE_PHYSIC;
	}

	public const int DAMAGE_PHYSIC=0;
	public const int DAMAGE_MAGIC=1;

	/// <summary>
	/// Levels start at 1 here, so level 2 reads skills[1]. A level above the list length returns
	/// -1, while level 0 or below throws. The special cost discount of the building's tech then
	/// applies and the result is floored.
	/// </summary>
	public static int GetTowerSpecialCost(string name,string skillName,int level)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			config=GetBarrackConfig(name); 
		}
		// If the name is neither a tower nor a barrack, config is null and this line throws.
		if(config.ContainsKey("special"))
		{
			int buildingType=Building.GetBuildingType(name);
			string techName=GetTechName(buildingType);
			Dictionary<string,object> special=config["special"] as Dictionary<string,object>;
			List<object> skills=special[skillName] as List<object>;
			if(level>skills.Count)
			{
				return -1;
			}
			Dictionary<string,object> skill1=skills[level-1] as Dictionary<string,object>;

			float _costRate=1f;
			if(specialCost.ContainsKey(techName))
			{
				_costRate=1-specialCost[techName]/100f;
			}

			return Mathf.FloorToInt((long) skill1["cost"]*_costRate);
		}

		return -1;
	}


	public static int  GetSpecialMaxLevel(string name,string skillName)
	{
		Dictionary<string,object> config=GetTowerConfig(name);

		if(config==null)
		{
			config=GetBarrackConfig(name); 
		}

		if(config.ContainsKey("special"))
		{
			int buildingType=Building.GetBuildingType(name);
			string techName=GetTechName(buildingType);
			Dictionary<string,object> special=config["special"] as Dictionary<string,object>;
			List<object> skills=special[skillName] as List<object>;
			// The count equals the highest level GetTowerSpecialCost accepts for this skill.
			return skills.Count;
		}

		return -1;
	}


	public static string[] GetTowerSpecialSkills(string name)
	{
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config==null)
		{
			config=GetBarrackConfig(name);
		}
		if(config.ContainsKey("special"))
		{
			int buildingType=Building.GetBuildingType(name);
			string techName=GetTechName(buildingType);
			Dictionary<string,object> special=config["special"] as Dictionary<string,object>;
			// The array always has three slots: a building with fewer specials leaves the trailing
			// slots null, and more than three makes CopyTo throw.
			string[] keys=new string[3];
			special.Keys.CopyTo(keys,0);
			return keys;
		}

		return null;
	}

	public static List<object> GetUnitSkills(string name)
	{
		// Returns null for units that have no skills section entry.
		if(unitSkills.ContainsKey(name))
		{
			List<object> skills=unitSkills[name] as List<object>;
			return skills;
		}
		return null;
	}

	public static int GetUpgradeStar(string name,int level)
	{
		List<object> config=GetUpgradeConfig(name);
		if(config!=null)
		{
			// Levels start at 0 here, unlike GetTowerSpecialCost, so level must be below the
			// upgrade list's length.
			Dictionary<string,object> upgrade=config[level] as Dictionary<string,object>;
			return (int)(long) upgrade["star"];
		}
		return -1;
	}

	/// <summary>
	/// No null check, so an unknown tech name throws when the list is indexed.
	/// </summary>
	public static Dictionary<string,object> GetUpgradeDisplay(string techName,int level)
	{
		List<object> config=GetUpgradeConfig(techName);
		Dictionary<string,object> upgrade=config[level] as Dictionary<string,object>;
		return upgrade["display"] as Dictionary<string,object>;
	}


	public static string GetUpgradeNameByLevel(string techName,int level)
	{
		Dictionary<string,object> display=GetUpgradeDisplay(techName,level);
		return (string)display["name"];
	}

	public static string GetUpgradeDescriptionByLevel(string techName,int level)
	{
		Dictionary<string,object> display=GetUpgradeDisplay(techName,level);
		return (string)display["description"];
	}		

	public static int GetBuildingCost(string name)
	{
		// Tower prices win when a name is in both sections; -1 means neither section knows the
		// name.
		Dictionary<string,object> config=GetTowerConfig(name);
		if(config!=null)
		{
			return GetTowerCost(name);
		}

		config=GetBarrackConfig(name);
		if(config!=null)
		{
			return GetBarrackCost(name);
		}
		return -1;
	}

	public static float GetSellRate()
	{
		// Fixed at half, whatever building is sold.
		return 0.5f;
	}

	/// <summary>
	/// Only four building types map to a tech name; any other type gives null.
	/// </summary>
	public static string GetTechName(int buildingType)
	{
		if(buildingType==Building.BUILDING_BARRACK)
		{
			return "barrack";
		}
		if(buildingType==Building.BUILDING_RANGED)
		{
			return "ranged";
		}
		if(buildingType==Building.BUILDING_ENERGY)
		{
			return "energy";
		}
		if(buildingType==Building.BUILDING_ARTILLERY)
		{
			return "artillery";
		}		

		return null;
	}

	public static Dictionary<string,object> GetHeroConfig(string name)
	{
		// Heroes and skills use direct indexing, so an unknown name throws KeyNotFoundException
		// instead of returning null.
		return heroes[name] as Dictionary<string,object>;
	}

	public static Dictionary<string,object> GetHeroDescription(string name)
	{
		Dictionary<string,object> config=GetHeroConfig(name);
		return config["description"] as Dictionary<string,object> ;
	}

	public static List<object> GetHeroStars(string name)
	{
		Dictionary<string,object> config=GetHeroConfig(name);
		return config["star"] as List<object>;	
	}

	public static Dictionary<string,object> GetSkillConfig(string name)
	{
		return skills[name] as Dictionary<string,object>;
	}

	/// <summary>
	/// Filled by LoadConfig in the same order as the achievements list, so an achievement's id is
	/// its list position.
	/// </summary>
	public static int[] achievementValue;
	public static string GetAchievementName(int id)
	{
		Dictionary<string,object> config=achievements[id] as Dictionary<string,object>;
		return (string) config["name"];
	}

	public static string GetAchievementDescription(int id)
	{
		Dictionary<string,object> config=achievements[id] as Dictionary<string,object>;
		if(config.ContainsKey("description"))
		{
			return (string) config["description"];	
		}
		
		// Achievements without a description give an empty string rather than null.
		return string.Empty;
	}

	public static int GetAchievementValue(int id)
	{
		Dictionary<string,object> config=achievements[id] as Dictionary<string,object>;
		return (int) (long) config["value"];	
	}	

}
