/*
 * Runs one match of a lane-based tower defence game and acts as the hub that every in-game object
 * reports to. Start builds the match in a fixed order: load configs, pick the level object, read
 * its path, slot, wave and block children into Map and Level, then spawn the hero, pre-placed
 * buildings and the first incoming-wave buttons. Once the battle starts, Update drives wave and
 * group spawning from time elapsed since battleTime, counts down hero respawn and checks for
 * victory. Click handlers spend and refund gold, build, upgrade and sell buildings, arm skills and
 * move rally points, all through the shared selectedObject, activeSkill and selectedUnit state.
 * Achievement counters and the final score and stars are written into MapSelect.gameData, which is
 * saved at the start, at the end, on pause and on quit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// A nonzero levelDebug replaces the selected map with levelDebug - 1 and the mode with
	/// modeDebug in InitLevel, raises heart and gold to 999 and 99999 in LoadLevel, and suppresses
	/// new-tower boards. Zero leaves the player's choice untouched.
	/// </summary>
	public int levelDebug = 0;
	public int modeDebug = 0;
	public GameObject emptyLevel;
	public LayerMask enemyLayer;
	public LayerMask blockLayer;
	/// <summary>
	/// Cache of loaded prefabs keyed by bare name, shared by GetPrefabs and GetParticlePrefabs. A
	/// name therefore maps to whichever folder loaded it first. Because the field is static, the
	/// cache outlives the scene, and Start only builds it when it is still null.
	/// </summary>
	public static Dictionary<string, GameObject> prefabs;
	public static GameManager instance;
	/// <summary>
	/// Clips are cached by their full Resources path. audioPlaying counts live sound objects per
	/// clip so PlaySound can cap each clip at three at once. Start clears the counts because static
	/// fields survive a scene reload.
	/// </summary>
	public static Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
	public static Dictionary<string, int>		audioPlaying = new Dictionary<string, int>();
	public Transform audioManager;
	public FogOfWar fow;
	
	protected 	Transform levelManager;
	protected 	Transform pathManager;
	/// <summary>
	/// dieGroup must be empty, together with enemyGroup, before Update declares victory.
	/// </summary>
	protected	Transform slotManager; public Transform dieGroup;
	public		SlotManager slotMan;
	protected 	Transform waveManager;
	protected 	Transform blockManager;
	protected 	LevelConfig levelConfig;
	
	public GameObject newEnemyBtn;
	public GameObject buildFinishPref;
	public GameObject heroTutorialPref;
	public Transform gridGroup;
	public GameObject parabolPref;
	public GameObject quitPopup;
	public Transform UIRoot;
	public Transform enemyGroup;
	public Transform buildingGroup;
	public Transform allyGroup;
	public Transform healthBarGroup;
	public Transform buildBarGroup;
	public Transform incommingGroup;
	public Transform newEnemyGroup;
	public Transform newEnemyBoard;
	public Transform skillGroup;
	public Transform heroGroup;
	public ParticleSystem moveFlag;
	public GameObject heroSelectedImage;
	
	public TowerDescription towerDescription;
	public ResultBoard resultBoard;
	public IncommingBoard incommingBoard;
	public MenuIngame menuIngame;
	public Achievement achievement;
	public GameObject selectUnitCircle;
	public Transform ingameBoards;
	public BuildBoard buildBoard;
	public UpgradeBoard upgradeBoard;
	public CitadelBoard citadelBoard;
	public SpecialSkillBoard specialSkillBoard;
	public ObjectInfo objInfo;
	public GameObject instruction;
	public GameObject buySkillBoard;
	
	Map map;
	Level level;
	float spawTime = 0;
	Unit selectedUnit;
	/// <summary>
	/// Number of waves started so far, counted from one. Zero means the battle has not begun, which
	/// is how the incoming-wave handlers choose between StartBattle and StartCurrentWave.
	/// </summary>
	int wave = 0;
	int maxWave = 0;
	public float score = 0;
	
	/// <summary>
	/// Time.time when the battle started. Every wave and group startTime is measured in seconds
	/// from this moment.
	/// </summary>
	float battleTime = 0;
	bool started = false;	
	UILabel healthText;
	UILabel goldText;
	UILabel waveText;
	public GameObject selectRing;
	public GameObject selectedObject;
	public UIRoot root;
	Skill activeSkill;
	Hero hero;
	public GameObject heroBtn;
	float respawnHeroTime;
	Dictionary<string, object> scoreConfig;
	/// <summary>
	/// Set when a tap focuses the hero, so the same tap, if it also reaches OnBackgroundClick, is
	/// swallowed once instead of moving the hero at once.
	/// </summary>
	bool cancelBgTouch;
	public AchievementData achievementData;
	
	public UISprite healthBar;
	public UISprite experianBar;
	public UISprite rebornBar;
	
	/// <summary>
	/// finished makes ShowResultBoard run only once. lastGroupStarted is raised when the final unit
	/// of the last wave is about to spawn, or when a destroyed portal leaves no more groups to
	/// come; Update needs it before it can declare victory.
	/// </summary>
	bool finished = false;
	bool lastGroupStarted = false;

	GameObject levelObj;
	GameObject heroTutorial, buildTutorial;

	/// <summary>
	/// Total bounty of the unstopped groups in the announced wave, computed in ShowIncommingWave.
	/// It is the base for the gold bonus paid when a wave is called early.
	/// </summary>
	int incomeGold;
	/// <summary>
	/// These defaults are overwritten from LevelConfig in LoadLevel.
	/// </summary>
	int gold = 500;
	int heart = 20;
	/// <summary>
	/// Computed when the component is constructed, from the screen size at that moment.
	/// </summary>
	Vector3 screenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);

	/// <summary>
	/// Order matters: InitLevel sets levelObj before LoadMap reads it. The prefab cache must exist
	/// before LoadMap, because LoadPaths and LoadHero call GetPrefabs. The labels are found before
	/// UpdateGameInfo writes to them. The Level is built before ShowIncommingWave(0) reads its
	/// current wave.
	/// </summary>
	void Start () {
		// Time scale is reset because pause boards from an earlier scene may have left it at zero.
		Screen.sleepTimeout = 40;
		Time.timeScale = 1;
		audioPlaying.Clear();
    	LoadUnitConfig();
		// Opening the scene directly without the map-select screen leaves no save data, so a fresh
		// GameData is used.
		if(MapSelect.gameData == null) { /*if not select map */
			MapSelect.gameData = new GameData(); 
		}
		achievementData = MapSelect.gameData.achievement;
		UnitConfig.UpdateUpgradeConfig();
		
		InitLevel();
		root = UIRoot.GetComponent<UIRoot>();
		if(prefabs == null) {
			LoadPrefabs();
		}
		LoadMap();
		InitEmptySlots();
		
		InitUIObjects();
		UpdateGameInfo();
		ShowIncommingWave(0);
		instance = this;
		scoreConfig = UnitConfig.GetScoresConfig();
		LoadSkills();
		
		EasyAnalytics.Instance.sendView("ingame");
		EasyAnalytics.Instance.sendEventWith("map", ""+(MapSelect.level+1), "", 0);
		EasyAnalytics.Instance.sendEventWith("game mode", MapSelect.GAME_MODE[MapSelect.mode], "", 0);
		
		MapSelect.SaveData();
		// After setup, unused assets are unloaded and a garbage collection is forced, so the match
		// starts with the loading leftovers freed.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>
	/// Each owned skill name unlocks the skillGroup child with that name by hiding its Lock
	/// overlay. On the first campaign map, the tutorial instruction is shown and every owned skill
	/// except ShockTroop and Bombard slides in now; those two slide in at waves 3 and 6 in
	/// StartCurrentWave. On other maps every child slides in, including locked ones, which keep
	/// their overlay.
	/// </summary>
	void LoadSkills() {
		foreach(string skillName in MapSelect.gameData.skills) {
			if(skillName != null) {
				Transform skillObj = skillGroup.FindChild(skillName);
				skillObj.FindChild("Lock").gameObject.SetActive(false);
				skillObj.GetComponent<Skill>().unlocked = true;
			}
		}
		
		if(MapSelect.level == 0 && MapSelect.mode == MapSelect.CAMPAIGN) {
			StartCoroutine(ShowInstruction());
			foreach(string skillName in MapSelect.gameData.skills) {
				if(skillName != null && skillName != "ShockTroop" && skillName != "Bombard") {
					Transform skillObj = skillGroup.FindChild(skillName);
					TweenPosition tweenPosition = skillObj.GetComponent<TweenPosition>();
					tweenPosition.Play(true);	
				}
			}
		} else {
			for(int i = 0; i < skillGroup.GetChildCount(); i++) {
				Transform skillObj = skillGroup.GetChild(i);
				TweenPosition tweenPosition = skillObj.GetComponent<TweenPosition>();
				tweenPosition.Play(true);
			}
		}
	}

	/// <summary>
	/// Repeats the unlock pass from LoadSkills without replaying the slide-in tweens, so skills
	/// owned since the match started lose their lock overlay in place.
	/// </summary>
	public void UpdateSkills() {
		foreach(string skillName in MapSelect.gameData.skills) {
			if(skillName != null) {
				Transform skillObj = skillGroup.FindChild(skillName);
				skillObj.FindChild("Lock").gameObject.SetActive(false);
				skillObj.GetComponent<Skill>().unlocked = true;
			}
		}
	}
	
	/// <summary>
	/// Waits 0.3 seconds of scaled time, while the time scale is still 1, so the skill tweens can
	/// start. It then shows the instruction and freezes the game by setting the time scale to zero.
	/// </summary>
	IEnumerator ShowInstruction() {
		yield return new WaitForSeconds(0.3f);
		instruction.gameObject.SetActive(true);
		Time.timeScale = 0;
	}

	/// <summary>
	/// Points the board's CancelButton at HideBuySkillBoard on this object, replays the scale-in
	/// tween from its start, and pauses. Hiding always resumes at time scale 1.
	/// </summary>
	public void ShowBuySkillBoard() {
		NGUITools.SetActive(buySkillBoard, true);
		buySkillBoard.GetComponent<TweenScale>().Reset();
		buySkillBoard.GetComponent<TweenScale>().Play(true);
		Transform cancelButton = buySkillBoard.transform.FindChild("CancelButton");
		cancelButton.GetComponent<UIButtonMessage>().target = gameObject;
		cancelButton.GetComponent<UIButtonMessage>().functionName = "HideBuySkillBoard";
		Time.timeScale = 0;
	}

	public void HideBuySkillBoard() {
		NGUITools.SetActive(buySkillBoard, false);
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// A level already placed in the scene is used first. Otherwise the Resources path is built
	/// from the one-based map number: map index 2 gives "Levels/Level3/Level3". The environment is
	/// loaded before the mode suffix is added, so heroic mode loads "Levels/Level3/Level3_hero" but
	/// still uses "Levels/Level3/Level3_environment".
	/// </summary>
	void InitLevel() {
		levelObj = GetEdittingLevel();
		
		if(levelDebug != 0) {
			MapSelect.level = levelDebug - 1;
			MapSelect.mode = modeDebug;
		}

		string path = "Levels/Level" + (MapSelect.level+1) + "/Level" + (MapSelect.level + 1);
		GameObject environment = Resources.Load(path + "_environment") as GameObject;
		if(MapSelect.mode == MapSelect.HEROIC) {
			path += "_hero";
		}
		if(MapSelect.mode == MapSelect.IRON) {
			path += "_iron";
		}
		GameObject prefab = Resources.Load(path) as GameObject;
		
		// A new level is created only when the mode prefab exists. If emptyLevel is assigned, it
		// is instantiated in place of that prefab, and the environment is added only in this
		// branch.
		if(levelObj == null && prefab != null) {
			if(emptyLevel == null) {
				levelObj = Instantiate(prefab) as GameObject;
			} else {
				levelObj = Instantiate(emptyLevel) as GameObject;
			}
		
			if(environment != null) {
				Instantiate(environment, Vector3.zero, Quaternion.identity);
			}
		}
		
		levelObj.transform.position = new Vector3(0, 0, 0);
		levelObj.AddComponent<Background>();
	}

	/// <summary>
	/// Returns the first active object named Level1 through Level20, checked in that order;
	/// GameObject.Find skips inactive objects.
	/// </summary>
	GameObject GetEdittingLevel() {
		for(int i = 1; i <= 20 ; ++i) {
			string name = "Level" + i;
			GameObject levelObj = GameObject.Find(name);
			if(levelObj != null) {
				return levelObj;
			}
		}
		return null;
	}

	void LoadUnitConfig() {
		UnitConfig.LoadConfig();
	}
	
	void InitUIObjects() {
		Transform waveInfo = GameObject.Find("WaveInfo").transform;
		healthText = GameObject.Find("HeartText").GetComponent<UILabel>();
		goldText = GameObject.Find("GoldText").GetComponent<UILabel>();
		waveText = GameObject.Find("WaveText").GetComponent<UILabel>();
	}
	
	/// <summary>
	/// Must run after any change to gold, heart or wave. For example, wave 2 of 10 shows "WAVE
	/// 2/10".
	/// </summary>
	void UpdateGameInfo() {
		healthText.text = "" + heart;
		goldText.text = "" + gold;
		waveText.text = "WAVE   " + wave + "/" + maxWave; 
	}
	
	/// <summary>
	/// The level root must have LevelManager, SlotManager, PathManager and WaveManager children,
	/// and BlockManager is optional. Only their children's transforms and components are read. The
	/// manager objects are then deactivated so their marker objects do not show in play. The Map is
	/// sized from the child counts. LoadPaths runs first, because LoadHero reads path 0 from the
	/// Map.
	/// </summary>
	void LoadMap() {
		if(levelObj != null) {
			levelManager = levelObj.transform;
		}
		
		levelConfig = levelManager.FindChild("LevelManager").GetComponent<LevelConfig>();
		slotManager = levelManager.FindChild("SlotManager");
		slotMan = slotManager.GetComponent<SlotManager>();
		// This runs while SlotManager is still active. GetComponentsInChildren without arguments
		// skips inactive objects, so the deactivation below has to come afterwards.
		slotMan.slots = slotManager.GetComponentsInChildren<Slot>();
		Transform background = levelManager.FindChild("Background");
		if(background != null) {
			background.gameObject.SetActive(false);
		}
		slotManager.gameObject.SetActive(false);
		
		pathManager = levelManager.FindChild("PathManager");
		pathManager.gameObject.SetActive(false);
		waveManager = levelManager.FindChild("WaveManager");
		waveManager.gameObject.SetActive(false);
		blockManager = levelManager.FindChild("BlockManager");
		int numSlot = slotManager.transform.childCount;
		int numPath = pathManager.transform.childCount;
		
		map = new Map(numPath, numSlot);

		LoadPaths();
		LoadSlot();
		LoadLevel();
		LoadHero();
		LoadBlocks();
	}
	
	/// <summary>
	/// Each BlockManager child is a cluster whose children are the corners of a closed outline.
	/// Every corner gets a box collider reaching to the next corner, and the last corner wraps to
	/// the first. LookAt aims local +z at the next corner, and the -90 degree turn about y makes
	/// local +x point there instead. So corners 4 units apart get a collider of size (4,1,1)
	/// centred at (2,0,0), covering exactly that edge. The mesh is hidden, leaving only the
	/// collider.
	/// </summary>
	void LoadBlocks() {
		if(blockManager == null) {
			return;
		}
		for(int i = 0; i < blockManager.childCount; i++) {
			Transform cluster = blockManager.GetChild(i);
			for(int j = 0; j < cluster.childCount; j++) {
				Transform block = cluster.GetChild(j);
				int nextIndex = j +  1;
				if(nextIndex == cluster.childCount) {
					nextIndex = 0;
				}
				Transform nextBlock = cluster.GetChild(nextIndex);
				
				block.LookAt(nextBlock);
				block.Rotate(new Vector3(0, -90, 0));
				
				float boxWidth = Vector3.Distance(block.position, nextBlock.position);
				BoxCollider collider = block.gameObject.AddComponent<BoxCollider>();
				collider.size = new Vector3(boxWidth, 1, 1); 
				collider.center = new Vector3(boxWidth/2, 0, 0);
				
				block.GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}
	
	/// <summary>
	/// gameData.hero is one-based into Hero.HERO_NAMES, and zero means no hero; assigning
	/// emptyLevel forces zero. The hero spawns at the second-to-last point of path 0, the same spot
	/// where LoadPaths places the end marker. Its experience and health bars are bound to the HUD
	/// sprites. On the first map, a tutorial hint is placed 150 units to the right of the hero
	/// button and is destroyed the first time the hero is focused.
	/// </summary>
	void LoadHero() {
		if(MapSelect.gameData == null) {
			return;
		}
		int heroId = MapSelect.gameData.hero;
		if(emptyLevel != null) {
			heroId = 0;
		}
		if(heroId > 0) {
			string name = Hero.HERO_NAMES[heroId - 1];
			MapPath path = map.GetPath(0);
			Vector3 spawnPosition = path.points[path.points.Length - 2];
				
			GameObject obj = Instantiate(GetPrefabs(name), spawnPosition, Quaternion.identity) as GameObject;
			obj.name = name;
			hero = obj.GetComponent<Hero>();
			hero.gameManager = this;
			hero.SetSpawnPosition(spawnPosition); 
			
			hero.heroExperianBar = experianBar;
			hero.heroHealthBar = healthBar;
		
			UIImageButton btn = heroBtn.GetComponent<UIImageButton>();
			
			Transform iconTrans = heroGroup.transform.FindChild("Icon");
			iconTrans.GetComponent<UISprite>().spriteName = name; 
			heroGroup.gameObject.SetActive(true);
			
			heroGroup.transform.FindChild("LevelText").GetComponent<UILabel>().text = "" + hero.level;
			
			if(MapSelect.level == 0) {
				heroTutorial = Instantiate(heroTutorialPref) as GameObject;
				heroTutorial.transform.parent = heroGroup;
				
				heroTutorial.GetComponentInChildren<UISprite>().spriteName = "hero_tutorial";
				heroTutorial.transform.localScale = Vector3.one;
				heroTutorial.transform.localPosition = heroBtn.transform.localPosition + new Vector3(150, 0, 0);
			}
		}
		heroGroup.gameObject.SetActive(heroId > 0);
		
		string heroName = "None";
		if(hero != null) {
			heroName = hero.name;
		}
		EasyAnalytics.Instance.sendEventWith("hero used", heroName, "", 0);
	}
	
	/// <summary>
	/// Every WaveManager child is a wave, and every child of a wave is a spawn group. Their indices
	/// are set here so that Level, the incoming-wave logic and StartCurrentWave can address them by
	/// position.
	/// </summary>
	void LoadLevel() {
		heart = levelConfig.heart;
		gold = levelConfig.gold;
		if(levelDebug > 0) {
			heart = 999;
			gold = 99999;
		}
		maxWave = waveManager.transform.childCount;
		level = new Level(maxWave);
		for(int i = 0; i < maxWave; i++) {
			Transform waveConfig = waveManager.transform.GetChild(i);
			WaveConfig scriptWave = waveConfig.GetComponent<WaveConfig>();
			scriptWave.SetIndex(i);
			
			int numGroup = waveConfig.childCount;
			scriptWave.SetGroupCount(numGroup);
			
			for(int j = 0; j < numGroup; j++) {
				Transform groupConfig = scriptWave.transform.GetChild(j);
				GroupConfig script = groupConfig.GetComponent<GroupConfig>();
				scriptWave.SetGroup(script, j);
			}
			level.SetWave(scriptWave, i);
		}

		// For each building type from barrack to energy, the highest upgrade level this map allows
		// is compared with the one recorded in the encyclopedia. A higher level is recorded and a
		// new-tower board is queued. Boards are spaced 0.6 seconds apart, so two new types show at
		// 0 and 0.6 seconds.
		float delay = 0;
		int[] upgradeLevel = levelConfig.GetUpgradeLevels();
		for(int i = Building.BUILDING_BARRACK; i <= Building.BUILDING_ENERGY; ++i) {
			int currentLevel = upgradeLevel[i - 1];
			int encController = MapSelect.gameData.encyclopedia.towers[i - 1];
			if(encController < currentLevel) {
				MapSelect.gameData.encyclopedia.towers[i - 1] = currentLevel;
				StartCoroutine(ShowNewTowerBoard(i, currentLevel, delay));
				delay += 0.6f;
			}
		}
	}
	
	void LoadSlot() {
		for(int i = 0; i < slotManager.transform.childCount; i++) {
			Transform slot = slotManager.transform.GetChild(i);
			map.SetSlot(slot.position, i);
		}
		slotMan.gridGroup = gridGroup;
		slotMan.parabolPref = parabolPref;
		slotMan.InitGridParabols();
	}

	/// <summary>
	/// Each PathManager child is a lane, and its children are the lane points in order. A lane
	/// whose Lane component sets portal gets a Portal at its first point, with that lane's id and
	/// health, so destroying it can stop the lane's groups. Every lane gets a start marker, but
	/// only lane 0 gets the end marker, at its second-to-last point.
	/// </summary>
	void LoadPaths() {
		for(int i = 0; i < map.GetPathCount(); i++) {
			Transform pathConfig = pathManager.transform.GetChild(i);
			int numPoint = pathConfig.childCount;
			MapPath path = new MapPath(numPoint);
			for(int j = 0; j < numPoint; j++) {
				path.SetPoint(pathConfig.GetChild(j).position, j);
			}
			map.SetPath(path, i);

			Lane lane = pathConfig.GetComponent<Lane>();
			if(lane != null && lane.portal) {
				GameObject portalObj = Instantiate(GetPrefabs("Portal"), path.points[0], Quaternion.identity) as GameObject;
				Portal portal = portalObj.GetComponent<Portal>();
				portal.laneId = i;
				portal.health = lane.portalHealth;
				portal.gameManager = this;
			}

			GameObject start = Instantiate(GetPrefabs("StartPoint"), path.points[0], Quaternion.identity) as GameObject;
			if(i == 0) { 
				GameObject end = Instantiate(GetPrefabs("EndPoint"), path.points[numPoint - 2], Quaternion.identity) as GameObject;
			}
		}
	}
	
	/// <summary>
	/// Creates the shared cache and preloads the first-level prefab of each building type, so the
	/// first build does not pay the load cost.
	/// </summary>
	void LoadPrefabs() {
		prefabs = new Dictionary<string, GameObject>();
		for(int i = Building.BUILDING_BARRACK; i <= Building.BUILDING_ENERGY; i++) {
			string name = Building.GetBuildingName(i, 0);
			GetPrefabs(name);
		}
	}
	
	/// <summary>
	/// Loads from Resources/Prefabs on first use and caches the result even when it is null. A
	/// missing prefab therefore keeps returning null without being looked up again.
	/// </summary>
	public static GameObject GetPrefabs(string name) {
		if(prefabs.ContainsKey(name)) {
			return prefabs[name];
		}
		GameObject prefab = Resources.Load("Prefabs/" + name) as GameObject;
		prefabs[name] = prefab;
		return prefab;
	}
	
	/// <summary>
	/// Loads from Resources/Prefabs/Particle but stores the result in the same dictionary as
	/// GetPrefabs, under the same bare name.
	/// </summary>
	public static GameObject GetParticlePrefabs(string name) {
		if(prefabs.ContainsKey(name)) {
			return prefabs[name];
		}
		GameObject prefab = Resources.Load("Prefabs/Particle/" + name) as GameObject;
		prefabs[name] = prefab;
		return prefab;
	}
	
	/// <summary>
	/// The name is the full Resources path, such as "SFX/Global/victory". As with prefabs, a null
	/// result is cached too.
	/// </summary>
	public static AudioClip GetAudioClip(string name) {
		if(audioClips.ContainsKey(name)) {
			return audioClips[name];
		}
		
		AudioClip clip = Resources.Load(name) as AudioClip;
		audioClips[name] = clip;
		return clip;
	}
	
	/// <summary>
	/// Only the first call records battleTime and resets the static per-match achievement counters.
	/// Every call then starts the current wave, which takes wave from 0 to 1 on the first call.
	/// Each skill is marked as started and handed its full recharge value through DegreeCoolDown.
	/// </summary>
	void StartBattle() {
		if(!started) {
			battleTime = Time.time;
			started = true; 
			wave = 0;
			
			AchievementData.bombardInMatchCount = 0;
			AchievementData.incommingMatchCount = 0;
			AchievementData.sellTowerMatchCount = 0;
			AchievementData.shinobiKillMatchCount = 0;
			AchievementData.teslaMatchCount = 0;
		}
		StartCurrentWave();
		
		UpdateGameInfo();
		
		for(int i = 0; i < skillGroup.transform.childCount; i++) {
			Transform skillObj = skillGroup.GetChild(i);
			Skill skill = skillObj.GetComponent<Skill>();
			skill.start = true;
			skill.DegreeCoolDown(skill.GetRecharge());
		}
	}

	/// <summary>
	/// Stars on a win: 3 with at least 19 hearts left, 2 with at least 10, otherwise 1. Heroic and
	/// iron wins always give 1, and a loss gives 0. The score adds weighted terms for hearts,
	/// stars, speed, hero level and unspent gold on top of the kill, skill and spending points
	/// gathered during play.
	/// </summary>
	public void ShowResultBoard(bool win) {
		if(finished) {
			return;
		}
		finished = true; 
		
		string clipName = "SFX/Global/victory";
		if(!win) {
			clipName = "SFX/Global/defeated";
		}
		PlaySound(clipName, Camera.main.transform.position);
		
		resultBoard.win = win;
		int star = 0;
		if(win) {
			star = 1;
			if(heart >= 19) {
				star = 3;
			} else if(heart >= 10) {
				star = 2;
			}
			if(MapSelect.mode != MapSelect.CAMPAIGN) {
				star = 1;
			}
			resultBoard.star = star;
			
			//compute score
			score += UnitConfig.GetScore("life") * heart;
			score += UnitConfig.GetScore("star") * star;
			
			int numWave = level.GetWaves().Length;
			// The speed bonus applies only if the match took less than 5 minutes per wave. Its
			// share is (5n - t) / 4n, capped at 1. With 10 waves finished in 20 minutes, (50 - 20)
			// / 40 = 0.75 of the time score. Any match of n minutes or less gets the full bonus.
			float matchTime = (Time.time - battleTime)/60;
			if(matchTime < 5*numWave) {
				float percent = (5 * numWave - matchTime) / (4*numWave);
				if(percent > 1) {
					percent = 1;
				}
				score += UnitConfig.GetScore("time") * percent;
			}
			
			if(hero != null) {
				score += hero.level * UnitConfig.GetScore("hero"); 
			}
			
			score += UnitConfig.GetScore("gold") * gold;
			//end compute
			
			if(MapSelect.gameData != null) {
				// GameData.completedMap gets a copy of this map's record taken before it is
				// updated, so the stars and mode results from before this win can be compared with
				// the new ones.
				MapData mapData = MapSelect.gameData.maps[MapSelect.level];
				
				GameData.completedMap = new MapData();
				GameData.completedMap.id = mapData.id;
				GameData.completedMap.star = mapData.star;
				GameData.completedMap.heroic = mapData.heroic;
				GameData.completedMap.iron = mapData.iron;
				// In campaign, the player's star total grows only by the improvement: going from 1
				// to 3 stars adds 2. The next map is unlocked unless this is the last one.
				// campaignCount rises only the first time this map is beaten at NORMAL difficulty
				// or above, and GREAT_DEFENDER needs that count to reach LEVEL_COUNT.
				if(MapSelect.mode == MapSelect.CAMPAIGN) {
					if(mapData.star < star) {
						MapSelect.gameData.star += star - mapData.star; 
						mapData.star = star;
					}
					if(MapSelect.level < GameData.MAP_COUNT - 1) {
						MapSelect.gameData.maps[MapSelect.level + 1].enabled = true;
					}
					if(mapData.campaign < MapSelect.gameData.difficult) {
						if(mapData.campaign < MapSelect.NORMAL && MapSelect.gameData.difficult >= MapSelect.NORMAL) {
							achievementData.campaignCount++;
							if(!achievementData.completed[AchievementData.GREAT_DEFENDER] && achievementData.campaignCount == MapSelect.LEVEL_COUNT) {
								achievementData.completed[AchievementData.GREAT_DEFENDER] = true;
								achievement.Show(AchievementData.GREAT_DEFENDER);
							}
						}					
						mapData.campaign = MapSelect.gameData.difficult;
					}
					
				}
				// The first heroic win on a map adds one star. Winning heroic on the
				// LEVEL_UNLOCK_2 or LEVEL_UNLOCK_3 map unlocks the second or third hero.
				// heroicCount works like campaignCount.
				if(MapSelect.mode == MapSelect.HEROIC) {
					if(mapData.heroic == 0) {
						MapSelect.gameData.star += 1;
					}
					if(MapSelect.level == GameData.LEVEL_UNLOCK_2 && !MapSelect.gameData.enabledHeroes[1]) {
						MapSelect.gameData.enabledHeroes[1] = true;
						if(!achievementData.completed[AchievementData.HERO_RECON]) {
							achievementData.completed[AchievementData.HERO_RECON] = true;
							achievement.Show(AchievementData.HERO_RECON);
						}
					} 
					if(MapSelect.level == GameData.LEVEL_UNLOCK_3 && !MapSelect.gameData.enabledHeroes[2]) {
						MapSelect.gameData.enabledHeroes[2] = true;
						if(!achievementData.completed[AchievementData.HERO_ENGINEER]) {
							achievementData.completed[AchievementData.HERO_ENGINEER] = true;
							achievement.Show(AchievementData.HERO_ENGINEER);
						}
					}
					
					if(mapData.heroic < MapSelect.gameData.difficult) {
						if(mapData.heroic < MapSelect.NORMAL && MapSelect.gameData.difficult >= MapSelect.NORMAL) {
							achievementData.heroicCount++;
							if(!achievementData.completed[AchievementData.HEROIC_DEFENDER]
								&& achievementData.heroicCount == MapSelect.LEVEL_COUNT) {
								achievementData.completed[AchievementData.HEROIC_DEFENDER] = true;
								achievement.Show(AchievementData.HEROIC_DEFENDER);
							}
						}
						mapData.heroic = MapSelect.gameData.difficult;
					}
				}
				// Iron mode follows the heroic rules, without the hero unlocks.
				if(MapSelect.mode == MapSelect.IRON) {
					if(mapData.iron == 0) {
						MapSelect.gameData.star += 1;
					}
					if(mapData.iron < MapSelect.gameData.difficult) {
						if(mapData.iron < MapSelect.NORMAL && MapSelect.gameData.difficult >= MapSelect.NORMAL) {
							achievementData.ironCount++;
							if(!achievementData.completed[AchievementData.IRON_DEFENDER]
								&& achievementData.ironCount == MapSelect.LEVEL_COUNT) {
								achievementData.completed[AchievementData.IRON_DEFENDER] = true;
								achievement.Show(AchievementData.IRON_DEFENDER);
							}
						}
						mapData.iron = MapSelect.gameData.difficult;
					}
				}
			}
			// The leaderboard score is submitted only on a win. The save below runs on both
			// outcomes.
			SocialManager.instance.SetMyScore(MapSelect.level, MapSelect.mode, (int) score);
		}
		
		MapSelect.SaveData();
		if(MapSelect.mode == MapSelect.CAMPAIGN) {
			EasyAnalytics.Instance.sendEventWith("end game", "star " + star, "", 0);
		}
		StartCoroutine(PauseGame());
	}
	
	/// <summary>
	/// WaitForSeconds(0) defers the board by at least a frame. The board is then shown and the game
	/// frozen.
	/// </summary>
	IEnumerator PauseGame() {
		yield return new WaitForSeconds(0);
		NGUITools.SetActive(resultBoard.gameObject, true);
		Time.timeScale = 0;
	}
	
	void ShowMenuIngame() {
		NGUITools.SetActive(menuIngame.gameObject, true);
		Time.timeScale = 0;
	}
	
	public void HideMenuIngame() {
		NGUITools.SetActive(menuIngame.gameObject, false);
		Time.timeScale = 1;
	}

	/// <summary>
	/// The bonus gold is percent times a tenth of the wave's bounty, truncated, with a floor of 1.
	/// With incomeGold 200 and percent 0.5, that is 10 gold. Each active skill also has half of its
	/// recharge, scaled by the same percent, passed to DegreeCoolDown.
	/// </summary>
	void GetBonusIncomming(WaveConfig wave, float percent) {
		int bonusGold = (int) (percent * incomeGold * 0.1f);
		if(bonusGold < 1) {
			bonusGold = 1;
		}
		GetBonusGold(bonusGold);
		if(bonusGold > 0) {
			GameObject bonusObj = Instantiate(GetPrefabs("GoldIncome")) as GameObject;
			bonusObj.transform.parent = healthBarGroup;
			bonusObj.transform.localScale = new Vector3(1, 1, 1);
		
			Vector3 center = new Vector3(screenCenter.x/Screen.height*root.manualHeight, 
				screenCenter.y/Screen.height*root.manualHeight, 0);
			bonusObj.transform.localPosition = center;
			bonusObj.GetComponent<GoldIncome>().SetGold(bonusGold);
		}
		
		for(int i = 0; i < skillGroup.childCount; i++) {
			Skill skill = skillGroup.GetChild(i).GetComponent<Skill>();
			if(skill != null && skill.gameObject.activeSelf) {
				float remain = skill.GetRecharge() * percent * 0.5f;
				skill.DegreeCoolDown(remain);
			}
		}
	}

	/// <summary>
	/// delta is the scheduled start of the current wave minus the whole seconds elapsed. Starting a
	/// wave scheduled at 60 s when 45.7 s have passed gives delta 15. A positive delta means the
	/// player called it early: they get a bonus of delta divided by the wave's incoming time, and
	/// this wave and every later one move 15 seconds earlier, compressing the schedule instead of
	/// leaving a gap.
	/// </summary>
	void StartCurrentWave() {
		float spawnedTime = Time.time - battleTime;
		wave ++;
		WaveConfig current = level.GetCurrentWave();
		current.SetStarted();
		int delta = current.startTime - (int) spawnedTime;

		WaveConfig[] waves = level.GetWaves();

		if(delta > 0) {
			float percent = delta/current.GetIncommingTime();
			GetBonusIncomming(current, percent); 
			
			for(int i = current.GetIndex(); i < waves.Length; i++) {
				waves[i].startTime -= delta;
			}

			achievementData.incommingCount++;
			if(achievementData.incommingCount == UnitConfig.achievementValue[AchievementData.DARING]) {
				achievementData.completed[AchievementData.DARING] = true;
				achievement.Show(AchievementData.DARING);
			}
			
			AchievementData.incommingMatchCount++;
			// FEARLESS needs maxWave - 1 early calls in the same match. The counter is static and
			// reset in StartBattle.
			if(AchievementData.incommingMatchCount == maxWave - 1 && !achievementData.completed[AchievementData.FEARLESS]) {
				achievementData.completed[AchievementData.FEARLESS] = true;
				achievement.Show(AchievementData.FEARLESS);
			}
		}
		
		HideIncommingWave();
		UpdateGameInfo();
		
		// First campaign map tutorial: ShockTroop slides in when wave 3 starts and Bombard when
		// wave 6 starts. OnShowSkillFinish uses the wave counter to decide which skill board to
		// show once the slide ends.
		if(MapSelect.level == 0 && MapSelect.mode == MapSelect.CAMPAIGN) {
			if(wave == 3) {
				TweenPosition tweenPosition = skillGroup.FindChild("ShockTroop").GetComponent<TweenPosition>();
				tweenPosition.Play(true);
				tweenPosition.onFinished						= OnShowSkillFinish;
			}
			if(wave == 6) {
				TweenPosition tweenPosition = skillGroup.FindChild("Bombard").GetComponent<TweenPosition>();
				tweenPosition.Play(true);
				tweenPosition.onFinished						= OnShowSkillFinish;
			}
		}
	}
	
	void OnShowSkillFinish(UITweener tweener) {
		string	skillName = "ShockTroop";
		if(wave == 6) {
			skillName = "Bombard";
		}
		ShowNewSkillBoard(skillName);
	}

	/// <summary>
	/// The first tap on a lane's incoming button opens the board with the current wave's details
	/// for that lane. A second tap on the same lane while the board is open calls the wave early,
	/// or starts the battle if no wave has begun.
	/// </summary>
	public void OnIncommingBtnClick(GameObject button) {
		IncommingButton script = button.GetComponent<IncommingButton>();
		if(incommingBoard.gameObject.activeSelf && incommingBoard.laneId == script.id) {
			incommingBoard.gameObject.SetActive(false);
			if(wave == 0) {
				StartBattle();
			} else {
				StartCurrentWave();
			}
		} else {
			incommingBoard.gameObject.SetActive(true);
			
			WaveConfig waveConfig = level.GetCurrentWave();
			if(waveConfig != null)	{
				incommingBoard.SetWaveConfig(waveConfig, script.id);
			}
		}
	}
	
	public void OnIncommingBoardClick() {
		incommingBoard.gameObject.SetActive(false);
		if(wave == 0) {
			StartBattle();
		} else {
			StartCurrentWave();
		}
	}
	
	/// <summary>
	/// The children of incommingGroup are matched to lanes by index, so child i is lane i. Only
	/// lanes with at least one unstopped group in the announced wave get a button, and each shown
	/// button gets the same countdown time. incomeGold is rebuilt here as the sum of unit bounty
	/// times unit count, so the early-call bonus always refers to the wave being announced.
	/// UpdateIncommingGroup is called before the buttons are toggled, and it skips itself when the
	/// group is inactive.
	/// </summary>
	void ShowIncommingWave(float time) {
		incommingGroup.gameObject.SetActive(true);
		UpdateIncommingGroup();
		
		WaveConfig currentWave = level.GetCurrentWave();
		ArrayList laneIdGroup = new ArrayList();
		incomeGold = 0;
		for(int i = 0; i < currentWave.GetGroupCount(); i++) {
			GroupConfig groupConfig = currentWave.GetGroup(i);
			if(groupConfig.stoped) {
				continue;
			}
			if(!laneIdGroup.Contains(groupConfig.laneId)) {
				laneIdGroup.Add(groupConfig.laneId);
			}
			incomeGold += UnitConfig.GetUnitBounty(groupConfig.unitName) * groupConfig.unitCount;
		}
		
		for(int i = 0; i < incommingGroup.GetChildCount(); i++) {
			bool activeFlag = laneIdGroup.Contains(i);
			incommingGroup.GetChild(i).gameObject.SetActive(activeFlag);
			if(activeFlag) {
				incommingGroup.GetChild(i).GetComponent<IncommingButton>().SetTime(time);
			}
		}
	}
	
	void HideIncommingWave() {
		if(incommingBoard.gameObject.activeSelf) {
			incommingBoard.gameObject.SetActive(false);
		}
		incommingGroup.gameObject.SetActive(false);
	}

	/// <summary>
	/// Marks every group on that lane as stopped, in all waves. Any SpawnUnitGroup still running
	/// for it quits before its next unit. If the last wave is already running and its last group is
	/// missing or already started, nothing more can arrive, so victory is allowed once the field is
	/// clear.
	/// </summary>
	public void DestroyPortal(int laneId) {
		foreach(WaveConfig waveConfig in level.GetWaves()) {
			for(int i = 0; i < waveConfig.GetGroupCount(); i++) {
				GroupConfig groupConfig = waveConfig.GetGroup(i);
				if(groupConfig.laneId == laneId) {
					waveConfig.groupConfigs[i].stoped = true;
				}
			}
		}
		GroupConfig lastGroup = level.GetCurrentWave().GetLastGroup();
		if(wave == maxWave && (lastGroup == null || lastGroup.IsStarted())) {
			lastGroupStarted = true;
		}
	}
	
	/// <summary>
	/// For each unfinished wave, a later wave that is not yet current is announced once the time
	/// elapsed plus half the gap since the previous wave reaches its start. With waves at 60 s and
	/// 100 s, the second is announced at 80 s with a 20-second window. Wave 0 is never announced
	/// here; Start announces it. A wave starts when its time is reached, and its groups spawn at
	/// wave.startTime + group.startTime.
	/// </summary>
	void UpdateEnemyWaves() {
		float spawnTime = Time.time - battleTime;
		WaveConfig[] waves = level.GetWaves();
		for(int i = 0; i < waves.Length; i++) {
			WaveConfig wave = waves [i];
			if(wave.IsFinish()) {
				continue;
			}
			if(!wave.IsStarted()) {
				if(i > 0 && wave != level.GetCurrentWave()) {
					WaveConfig preWave = waves[i - 1];
					float delta = wave.startTime - preWave.startTime;
					if(spawnTime + delta/2 >= wave.startTime) {
						level.StartNextWave(); 
						wave.SetIncommingTime(delta/2); 
						
						ShowIncommingWave(delta/2);
					}
				}
				// StartCurrentWave starts the level's current wave, which the announcement above
				// has normally just advanced to this wave.
				if (spawnTime >= wave.startTime) {
					StartCurrentWave();
				}
			}
 
			if (wave.IsStarted()) {
				for(int j = 0; j < wave.GetGroupCount(); j++) {
					GroupConfig groupConfig = wave.GetGroup(j);
					if(groupConfig.stoped) {
						continue;
					}
					
					if (!groupConfig.IsStarted() && spawnTime >= wave.startTime + groupConfig.startTime) {
						StartCoroutine(SpawnUnitGroup(groupConfig));
						groupConfig.SetStarted();
						// A wave counts as finished once the group at its last index has started,
						// so the spawner stops visiting it.
						if(j == wave.GetGroupCount() - 1) {
							wave.SetFinish(true);
						}
						
					} 
				}
			}
		}
	}

	/// <summary>
	/// Each unit spawns and is followed by a pause of the group delay plus random jitter within 0.2
	/// seconds; a delay of 1 gives 0.8 to 1.2 seconds. In the last wave, lastGroupStarted is raised
	/// just before the final unit of the final group spawns. The stopped check runs before every
	/// unit, so a destroyed portal cuts the group short.
	/// </summary>
	IEnumerator SpawnUnitGroup(GroupConfig groupConfig) {
		for(int i = 0; i < groupConfig.unitCount; i++) {
			if(wave == maxWave) { /*it is last wave*/
				WaveConfig lastWave = level.GetCurrentWave();
				if(lastWave != null && groupConfig == lastWave.GetLastGroup() && i == groupConfig.unitCount - 1) {
					lastGroupStarted = true;
				}
			}
			if(groupConfig.stoped) {
				yield break;
			}
			CreateEnemy(groupConfig.unitName, groupConfig.laneId);
			float autoDelay = (Random.value * 2 -1) * 0.2f;
			yield return new WaitForSeconds(groupConfig.delay + autoDelay);
		}
	}
	
	/// <summary>
	/// The enemy is placed at the lane's first point plus a random x and z offset in a square as
	/// wide as path.radian; radian 4 gives offsets from -2 to 2. It is parented under enemyGroup,
	/// which Update counts for victory and which the GetLast and GetRandom lookups search.
	/// </summary>
	void CreateEnemy(string name, int laneId) { 
		GameObject enemyObj = Instantiate(GetPrefabs(name), Vector3.zero, Quaternion.identity) as GameObject;
		Enemy enemy = enemyObj.GetComponent<Enemy>();
		enemy.name = name;
		MapPath path = map.GetPath(laneId);
	
		enemy.SetPath(path); 
		Vector3 startPosition = new Vector3(Random.Range(-path.radian/2f, path.radian/2f), 0, Random.Range(-path.radian/2f, path.radian/2f));
		enemy.transform.position = path.points[0] + startPosition;
	
		enemyObj.transform.parent = enemyGroup;
	}
	
	/// <summary>
	/// Every slot gets an EmptySlot at ground height, linked both ways to its Slot. A citadel flag
	/// spawns a Citadel on it. The pre-placed building fields hold a one-based level into that
	/// type's name array, and the later checks overwrite earlier ones, so energy wins over
	/// artillery, which wins over ranged, which wins over barrack. The building gets level value -
	/// 1, becomes a child of the EmptySlot, and marks the slot as built.
	/// </summary>
	void InitEmptySlots() {
		for(int i = 0; i < slotManager.transform.childCount; ++i) {
			Transform slot = slotManager.transform.GetChild(i);
			GameObject obj = Instantiate(GetPrefabs("EmptySlot"), new Vector3(slot.position.x, 0, slot.position.z), Quaternion.identity) as GameObject;
			obj.transform.parent = buildingGroup;
			EmptySlot emptySlot = obj.GetComponent<EmptySlot>();
			emptySlot.slot = slot.GetComponent<Slot>();
			emptySlot.slot.emptySlot = emptySlot;
			emptySlot.SetGameManager(this);
			
			if(emptySlot.slot.citadel > 0) {
				CreateCitadel(emptySlot.slot);
			}
				
			string bName = null;
			int clevel = 0;
			if(emptySlot.slot.barrack > 0) {
				clevel = emptySlot.slot.barrack;
				bName = Building.BARRACK[emptySlot.slot.barrack - 1];
			}
			if(emptySlot.slot.ranged > 0) {
				clevel = emptySlot.slot.ranged;
				bName = Building.TOWER[emptySlot.slot.ranged - 1];
			}
			
			if(emptySlot.slot.artillery > 0) {
				clevel = emptySlot.slot.artillery;
				bName = Building.ARTILLERY[emptySlot.slot.artillery - 1];
			}
			if(emptySlot.slot.energy > 0) {
				clevel = emptySlot.slot.energy;
				bName = Building.ENERGY[emptySlot.slot.energy - 1];
			}
			if(bName != null) {
				GameObject prefab = GetPrefabs(bName);
				GameObject buildingObj = Instantiate(prefab, emptySlot.transform.position, Quaternion.identity) as GameObject;
				buildingObj.name = bName;
				Building building = buildingObj.GetComponent<Building>();
				building.SetLevel(clevel - 1);
				building.SetBuildingType(Building.GetBuildingType(bName));
				emptySlot.slot.builded = true;
				building.transform.parent = emptySlot.transform;
			}
		}
	}
	
	/// <summary>
	/// The citadel is parented to the slot's EmptySlot, so Start only calls this after
	/// InitEmptySlots has made that link.
	/// </summary>
	public void CreateCitadel(Slot slot) {
		GameObject prefab = GetPrefabs("Citadel");
		if(prefab != null) {
			GameObject citadelObj = Instantiate(prefab, slot.transform.position, Quaternion.identity) as GameObject;
			citadelObj.name = "Citadel";

			slot.builded = true;
			citadelObj.transform.parent = slot.emptySlot.transform;
		}
	}
	
	public void SetBuilding(string name) {
		SetBuilding(name, 1);
	}
	
	/// <summary>
	/// Builds on the selected EmptySlot. If gold is short, it just deselects. Otherwise the cost is
	/// paid and scored at once, a build bar runs for BUILD_TIME, and the slot's collider is
	/// disabled and marked built so it cannot be chosen again meanwhile. Before the first tower,
	/// when no generator exists, every slot is locked. The building itself appears in
	/// CreateNewBuilding after the delay.
	/// </summary>
	public void SetNewBuilding(string name) {
		if(selectedObject == null) {
			return;
		}
		Transform currentSlot = selectedObject.transform;
		int cost = UnitConfig.GetBuildingCost(name);
		if(gold < cost) {
			SetSelectedObject(null);
			return;
		}
		gold -= cost;
		score += UnitConfig.GetScore("spentgold") * cost;
		
		UpdateGameInfo();
		
		GameObject barObj = Instantiate(GetPrefabs("BuildBar"), Vector3.zero, Quaternion.identity) as GameObject;
		BuildBar bar = barObj.GetComponent<BuildBar>();
		bar.SetTime(Building.BUILD_TIME);
		bar.root = root; bar.worldPos = currentSlot.position;
		barObj.transform.parent = buildBarGroup;
		
		selectedObject.collider.enabled = false;
		selectedObject.GetComponent<EmptySlot>().slot.builded = true;
		SetSelectedObject(null);
		
		if(slotMan.generator == null) {
			slotMan.LockAll();
		}
		
		if(buildTutorial != null) {
			Destroy(buildTutorial);
		}
		
		StartCoroutine(CreateNewBuilding(currentSlot, name, cost));
	}
	
	/// <summary>
	/// Waits BUILD_TIME in scaled time, so pausing also pauses construction. The level-0 building
	/// records its cost, which later drives upgrades and the sell refund. The first building
	/// finished becomes the slot network's generator and gets the root particle; later ones just
	/// activate their slot. Only one tower-count achievement can fire per build, because the checks
	/// are chained with else-if.
	/// </summary>
	IEnumerator CreateNewBuilding(Transform currentSlot,  string name, int cost) {
		yield return new WaitForSeconds(Building.BUILD_TIME);
		GameObject prefab = GetPrefabs(name);
		if(prefab != null) {
			GameObject buildingObj = Instantiate(prefab, currentSlot.position, Quaternion.identity) as GameObject;
			buildingObj.name = name;
			Building building = buildingObj.GetComponent<Building>();
			building.SetLevel(0);
			building.SetCost(cost);
			building.SetBuildingType(Building.GetBuildingType(name));
			
			GameObject buildFinshObj = Instantiate(buildFinishPref) as GameObject;
			buildFinshObj.transform.position = buildingObj.transform.position;
			Destroy(buildFinshObj, 4);

			buildingObj.transform.parent = currentSlot;
			if(slotMan != null) {
				Slot slot = currentSlot.GetComponent<EmptySlot>().slot; 
				if(slotMan.generator == null) {
					slotMan.SetGenerator(slot);
					GameObject obj = Instantiate(GetParticlePrefabs("RootTower"), slot.transform.position, Quaternion.identity) as  GameObject;
					obj.transform.parent = gridGroup;
				} else {
					slot.SetStatus(Slot.ACTIVED);
				}
				currentSlot.FindChild("Slot").gameObject.SetActive(false);
								
				slot.builded = true;
			}
		}
		
		achievementData.towerCount++;
		if(achievementData.towerCount == UnitConfig.achievementValue[AchievementData.CONSTRUCTION]) {
			achievementData.completed[AchievementData.CONSTRUCTION] = true;
			achievement.Show(AchievementData.CONSTRUCTION);
			
		} else if(achievementData.towerCount == UnitConfig.achievementValue[AchievementData.ENGINEER]) {
			achievementData.completed[AchievementData.ENGINEER] = true;
			achievement.Show(AchievementData.ENGINEER);
			
		} else if(achievementData.towerCount == UnitConfig.achievementValue[AchievementData.THE_ARCHITECT]) {
			achievementData.completed[AchievementData.THE_ARCHITECT] = true;
			achievement.Show(AchievementData.THE_ARCHITECT);
		}
	}
	
	/// <summary>
	/// The count grows by a variable amount and can jump past the target, so this check uses &gt;=
	/// and the completed flag instead of equality.
	/// </summary>
	public void OnAllyRegen(int delta) {
		achievementData.regenAlly += delta;
		if(!achievementData.completed[AchievementData.DIE_HARD] && achievementData.regenAlly >= UnitConfig.achievementValue[AchievementData.DIE_HARD]) {
			achievementData.completed[AchievementData.DIE_HARD] = true;
			achievement.Show(AchievementData.DIE_HARD);
		}
	}
	
	public void OnSpawnAllyUnit() {
		achievementData.allyUnitCount++;
		if(!achievementData.completed[AchievementData.G_I_JOE] 
			&& achievementData.allyUnitCount == UnitConfig.achievementValue[AchievementData.G_I_JOE]) {
			achievementData.completed[AchievementData.G_I_JOE] = true;
			achievement.Show(AchievementData.G_I_JOE);
		}
	}
	
	public void OnAllyUnitDie(AllyUnit allyUnit) {
		achievementData.deadAllyCount++;
		if(!achievementData.completed[AchievementData.CANNON_FODDER] 
			&& achievementData.deadAllyCount == UnitConfig.achievementValue[AchievementData.CANNON_FODDER]) {
			achievementData.completed[AchievementData.CANNON_FODDER] = true;
			achievement.Show(AchievementData.CANNON_FODDER);
		}
	}
	
	/// <summary>
	/// Replaces the selected building, here reached through selectedObject, with the prefab called
	/// name, at level old + delta. It keeps the rotation, the turret joint rotation for towers and
	/// the rally point for barracks, so an upgrade does not visibly reset them. Cost adds up: a
	/// building worth 100 upgraded for 150 is worth 250, which raises the sell refund. Upgrading an
	/// existing type keeps its type and lets OnUpgradeSelf copy state across. The old object is
	/// destroyed after the new one takes its parent.
	/// </summary>
	public void SetBuilding(string name, int delta) {
		if(selectedObject == null) {
			return;
		}
		Transform currentSlot = selectedObject.transform;
		int cost = UnitConfig.GetBuildingCost(name);
		if(gold < cost) {
			SetSelectedObject(null);
			return;
		}
		gold -= cost;
		score += UnitConfig.GetScore("spentgold") * cost;
		
		UpdateGameInfo();
		
		Building oldBuilding = currentSlot.GetComponent<Building>();
		int oldLevel = oldBuilding.GetLevel();
		int buildingType = oldBuilding.GetBuildingType();
		
		GameObject prefab = GetPrefabs(name);
		if(prefab != null) {
			GameObject buildingObj = Instantiate(prefab, currentSlot.position, oldBuilding.transform.rotation) as GameObject;
			buildingObj.name = name;
			Building building = buildingObj.GetComponent<Building>();
			if(oldBuilding is Tower && ((Tower) oldBuilding).rotateJnt != null) {
				((Tower) building).oldRotation = ((Tower) oldBuilding).rotateJnt.transform.localRotation;
			}
			if(oldBuilding is Barrack) {
				((Barrack)building).SetSpawnPoint(((Barrack) oldBuilding).GetSpawnPoint());
			}
			building.SetLevel(oldLevel + delta);
			building.transform.rotation = oldBuilding.transform.rotation;
			building.SetCost(oldBuilding.GetCost() + cost);
			
			if(buildingType == Building.BUILDING_EMPTY_SLOT) {		
				buildingType = Building.GetBuildingType(name); 
				building.SetBuildingType(buildingType);
			} else {
				building.SetBuildingType(buildingType);
				building.OnUpgradeSelf(oldBuilding);
			}
				
			buildingObj.transform.parent = oldBuilding.transform.parent;
			Destroy(currentSlot.gameObject);
			
			GameObject buildFinshObj = Instantiate(buildFinishPref) as GameObject; 
			buildFinshObj.transform.position = buildingObj.transform.position;
			Destroy(buildFinshObj, 4);

		}
		
		SetSelectedObject(null);
	}
	
	/// <summary>
	/// The repair price is looked up with GetBarrackCost using the citadel's object name.
	/// </summary>
	public void FixCitadel(Citadel citadel) {
		int fixCost = UnitConfig.GetBarrackCost(citadel.name);
		if(gold < fixCost) {
			SetSelectedObject(null);
			return;
		}
		gold -= fixCost;
		score += UnitConfig.GetScore("spentgold") * fixCost;
		
		citadel.SetFix();
		UpdateGameInfo();
		SetSelectedObject(null);
	}

	/// <summary>
	/// Only charges gold, counts it as spending in the score and refreshes the HUD.
	/// </summary>
	public void OnBuyCitadelSolider(int cost) {
		if(gold < cost) {
			SetSelectedObject(null);
			return;
		}
		gold -= cost;
		score += UnitConfig.GetScore("spentgold") * cost;
		
		
		UpdateGameInfo();
		SetSelectedObject(null);
	}

	
	public void UpgradeCurrentBuilding() {
		UpgradeCurrentBuilding(1);
	}
	
	/// <summary>
	/// delta indexes ahead in the type's name array, so level 1 with delta 2 targets index 3. If
	/// that index is past the end, nothing happens.
	/// </summary>
	public void UpgradeCurrentBuilding(int delta) {
		Building oldBuilding = selectedObject.GetComponent<Building>();
		int newlevel = oldBuilding.GetLevel() + delta; 
		string[] buildingArray = Building.GetBuildingArray(oldBuilding.GetBuildingType());
		if(newlevel >= buildingArray.Length) { 
			return;
		}
		
		SetBuilding(buildingArray[newlevel], delta);
		
		// HOME_IMPROVEMENT records that this type reached index 2. The loop breaks at the first of
		// the four types still below 2, so reaching i == 3 means all four qualify.
		if(!achievementData.completed[AchievementData.HOME_IMPROVEMENT] && newlevel == 2) {
			achievementData.towersLevel[oldBuilding.GetBuildingType() - 1] = 2;
			for(int i = 0; i < 4; i++) {
				if(achievementData.towersLevel[i] < 2) {
					break;
				}
				if(i == 3) {
					achievementData.completed[AchievementData.HOME_IMPROVEMENT] = true;
					achievement.Show(AchievementData.HOME_IMPROVEMENT);
				}
			}
		}
		// Upgrades past index 2 count toward SPECIAL_LIST, and a TeslaPort adds to the per-match
		// ENERGY_NETWORK counter.
		if(newlevel > 2) {
			achievementData.highLevelTower++;
			if(!achievementData.completed[AchievementData.SPECIAL_LIST] 
				&& achievementData.highLevelTower >= UnitConfig.achievementValue[AchievementData.SPECIAL_LIST]) {
				achievementData.completed[AchievementData.SPECIAL_LIST] = true;
				achievement.Show(AchievementData.SPECIAL_LIST);
			}

			if(buildingArray[newlevel] == "TeslaPort") {
				AchievementData.teslaMatchCount++;
				if(!achievementData.completed[AchievementData.ENERGY_NETWORK] 
					&& AchievementData.teslaMatchCount >= UnitConfig.achievementValue[AchievementData.ENERGY_NETWORK]) {
					achievementData.completed[AchievementData.ENERGY_NETWORK] = true;
					achievement.Show(AchievementData.ENERGY_NETWORK);
				}
			}
		}
	}
	
	/// <summary>
	/// Converts a world point to NGUI virtual coordinates: the height is SCREEN_HEIGHT and the
	/// width is scaled by the screen's aspect ratio. The result is clamped so a board about 100
	/// units wide stays on screen, with 30 more at the right, top and bottom. For a virtual height
	/// H on a 2:1 screen, x is kept within 100 to 2H - 130 and y within 130 to H - 130.
	/// </summary>
	Vector3 GetBoardPosistion(Vector3 position) {
		float boardSize = 100;
		Vector3 screen = Camera.mainCamera.WorldToScreenPoint(position);
		float virtualWidth = (float)Screen.width*NGUIConfig.SCREEN_HEIGHT/Screen.height;
		
		screen.y = screen.y / Screen.height  * NGUIConfig.SCREEN_HEIGHT;
		screen.x = screen.x / Screen.width * virtualWidth;
		
		if(screen.x < boardSize) {
			screen.x = boardSize;
		}
		if(screen.x > virtualWidth - boardSize - 30) {
			screen.x = virtualWidth - boardSize - 30;
		}
		if(screen.y < boardSize + 30) {
			screen.y = boardSize + 30;
		}
		if(screen.y > NGUIConfig.SCREEN_HEIGHT - boardSize - 30) {
			screen.y = NGUIConfig.SCREEN_HEIGHT - boardSize - 30;
		}
		return screen;
	}
	
	/// <summary>
	/// Ignored while paused. Other boards are closed, the grid is shown, and any unit selection and
	/// range ring are cleared. The board is anchored at the slot's position raised to its collider
	/// centre height.
	/// </summary>
	public void ShowBuildGroup(EmptySlot emptySlot) {
		if(Time.timeScale == 0) {
			return;
		}
		HideIngameBoards();
		gridGroup.gameObject.SetActive(true);
		SetSelectedUnit(null);
		selectRing.SetActive(false);
		
		Vector3 screen = GetBoardPosistion(emptySlot.transform.position + new Vector3(0, emptySlot.GetComponent<BoxCollider>().center.y, 0));
		buildBoard.transform.localPosition = new Vector3(screen.x, screen.y, 0);
		
		buildBoard.Show(levelConfig, gold);
		SetSelectedObject(emptySlot.gameObject);
	}
	
	/// <summary>
	/// The ring is scaled to range / RANGE_RATE * 100 on x and z and raised 2 units to draw above
	/// the ground.
	/// </summary>
	public void ShowRangeRing(float newRange) {
		selectRing.SetActive(true);
		selectRing.transform.position = selectedObject.transform.position + new Vector3(0, 2, 0);
		selectRing.transform.localScale = new Vector3(newRange/Building.RANGE_RATE*100, 1, newRange/Building.RANGE_RATE*100);
	}
	
	/// <summary>
	/// Keeps any open building board pinned to the selected building after the camera moves. Unlike
	/// the Show methods, it uses the building's base position without the collider height.
	/// </summary>
	public void UpdateBoardPostion() {
		if(selectedObject  == null) {
			return;
		}
		Building building = selectedObject.GetComponent<Building>();
		if(building != null) {
			Vector3 screen = GetBoardPosistion(building.transform.position);
			if(buildBoard.gameObject.activeSelf) {
				buildBoard.transform.localPosition = screen;
			}
			if(upgradeBoard.gameObject.activeSelf) {
				upgradeBoard.transform.localPosition = screen;
			}
			if(specialSkillBoard.gameObject.activeSelf) {
				specialSkillBoard.transform.localPosition = screen;
			}
		}
	}
	
	public void ShowCitadelBoard(Citadel citadel) {
		if(Time.timeScale == 0) {
			return;
		}
		HideIngameBoards();
		gridGroup.gameObject.SetActive(true);
		Vector3 screen = GetBoardPosistion(citadel.transform.position + new Vector3(0, citadel.GetComponent<BoxCollider>().center.y, 0));
		citadelBoard.transform.localPosition = new Vector3(screen.x, screen.y, 0);
		
		citadelBoard.Show(citadel, gold);
		SetSelectedObject(citadel.gameObject);
	}
	
	public void ShowUpgradeBoard(Building building) {
		if(Time.timeScale == 0) {
			return;
		}
		HideIngameBoards();
		gridGroup.gameObject.SetActive(true);
		int typeId = building.GetBuildingType();
		Vector3 screen = GetBoardPosistion(building.transform.position + new Vector3(0, building.GetComponent<BoxCollider>().center.y, 0));
		upgradeBoard.transform.localPosition = new Vector3(screen.x, screen.y, 0);
		upgradeBoard.Show(building, levelConfig, gold);
		SetSelectedObject(building.gameObject);
	}
	
	public void ShowSpecialSkillBoard(Building building) {
		if(Time.timeScale == 0) {
			return;
		}
		HideIngameBoards();
		gridGroup.gameObject.SetActive(true);
		int typeId = building.GetBuildingType();
		
		Vector3 screen = GetBoardPosistion(building.transform.position + new Vector3(0, building.GetComponent<BoxCollider>().center.y, 0));
		specialSkillBoard.transform.localPosition = new Vector3(screen.x, screen.y, 0);
		specialSkillBoard.Show(building, gold);
		SetSelectedObject(building.gameObject);
	}
	
	/// <summary>
	/// index 0 buys the next level, and index 1 skips one level. The cost is that of the target
	/// level's building name. It goes ahead only if the cost is positive and affordable, and it
	/// always deselects afterwards.
	/// </summary>
	public void UpgradeSpecial(int index) {
		Building building = selectedObject.GetComponent<Building>();
		int nextLevel = building.GetLevel() + index + 1;
		float cost = UnitConfig.GetBuildingCost(Building.GetBuildingName(building.GetBuildingType(), nextLevel));
		if(cost > 0 && gold >= cost) {
			UpgradeCurrentBuilding(index + 1);
		}
		SetSelectedObject(null);
	}
	
	/// <summary>
	/// The cost depends on the building name, the skill and the next level. A non-positive cost
	/// blocks the purchase. A paid level is added to the building's cost, so it raises the sell
	/// refund. The board is redrawn either way so the button states match the gold.
	/// </summary>
	public void UpgradeSpecialSkill(int index) {
		Building building = selectedObject.GetComponent<Building>();
		SpecialSkill skill = building.specialSkills[index];
		int nextLevel = skill.GetLevel() + 1;
		int cost = UnitConfig.GetTowerSpecialCost(building.name, skill.skillName, nextLevel);
		if(cost > 0 && gold >= cost) {
			gold -= cost;
			score += UnitConfig.GetScore("spentgold") * cost;
			UpdateGameInfo();
			
			skill.SetLevel(nextLevel);
			building.SetCost(building.GetCost() + cost);
			EasyAnalytics.Instance.sendEventWith("build tower skill", skill.name, "", 0);
		}
		specialSkillBoard.Show(building, gold);
		towerDescription.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Puts the selected barrack, citadel or Asemble, checked in that order, into move mode. The
	/// next background tap is handled by OnBackgroundClick.
	/// </summary>
	public void OnMoveBarrackClick() {
		HideIngameBoards();
		Barrack barrack = selectedObject.GetComponent<Barrack>();
		if(barrack != null) {
			barrack.ShowMoveRange();
			return;
		}
		
		Citadel citadel = selectedObject.GetComponent<Citadel>();
		if(citadel != null) {
			citadel.ShowMoveRange();
			return;
		} 
		
		Asemble asemble = selectedObject.GetComponent<Asemble>();
		if(asemble != null) {
			asemble.ShowMoveRange();
		}
	}
	
	/// <summary>
	/// The refund is the accumulated cost times the sell rate, truncated: 250 at 0.6 gives 150. The
	/// parent EmptySlot's collider and Slot marker are turned back on so the spot can be built on
	/// again. Selling the generator asks SlotManager to update the generator, and selling any other
	/// building asks it to update the slots.
	/// </summary>
	public void SellCurrentBuilding() {
		string name = selectedObject.name;
		Building building = selectedObject.GetComponent<Building>();
		int sellCost = (int) (building.GetCost() * UnitConfig.GetSellRate()) ;
		building.SellSelf();
		SetSelectedObject(null);
		
		gold += sellCost;
		UpdateGameInfo();
		building.transform.parent.collider.enabled = true;
		building.transform.parent.FindChild("Slot").gameObject.SetActive(true);
		
		Slot slot = building.transform.parent.GetComponent<EmptySlot>().slot;
		slot.builded = false;
		if(slot != slotMan.generator)  {
			slotMan.UpdateSlots();
		} else {
			slotMan.UpdateGerenator();
		}
		HideIngameBoards();
		
		AchievementData.sellTowerMatchCount++;
		if(AchievementData.sellTowerMatchCount == UnitConfig.achievementValue[AchievementData.INDECSIVE] 
			&& !achievementData.completed[AchievementData.INDECSIVE]) {
			achievementData.completed[AchievementData.INDECSIVE] = true;
			achievement.Show(AchievementData.INDECSIVE);
		}
	}
	
	void HideIngameBoards() {
		for(int i = 0; i < ingameBoards.GetChildCount(); i++) {
			ingameBoards.GetChild(i).gameObject.SetActive(false);
		}
		gridGroup.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Casts the mouse ray up to 500 units and forwards the hit point, flattened to y 0, to
	/// OnBackgroundClick. Tapping on a unit therefore still aims skills and moves at the ground
	/// under it.
	/// </summary>
	public void OnUnitClick(Unit unit) {
		Vector3 direction = Camera.main.ScreenPointToRay(Input.mousePosition).direction;
		RaycastHit hit;
		
		if(Physics.Raycast(Camera.main.transform.position, direction, out hit,500)) {
			OnBackgroundClick(new Vector3(hit.point.x, 0, hit.point.z));
		}
	}
	
	/// <summary>
	/// Only an armed Bombard reacts to a portal tap. It fires at the portal with the same
	/// achievement and score handling as a ground tap, then disarms.
	/// </summary>
	public void OnPortalClick(Portal portal) {
		if(activeSkill == null) {
			return;
		}
		if(activeSkill is Bombard) {
			activeSkill.Use(portal.transform.position);
			if(!achievementData.completed[AchievementData.ARMAGEDON]) {
				AchievementData.bombardInMatchCount++;
				if(AchievementData.bombardInMatchCount == UnitConfig.achievementValue[AchievementData.ARMAGEDON]) {
					achievementData.completed[AchievementData.ARMAGEDON] = true;
					achievement.Show(AchievementData.ARMAGEDON);
				}
			}
			
			achievementData.bombardCount++;
			if(achievementData.bombardCount == UnitConfig.achievementValue[AchievementData.DEATH_FROM_ABOVE]) {
				achievementData.completed[AchievementData.DEATH_FROM_ABOVE] = true;
				achievement.Show(AchievementData.DEATH_FROM_ABOVE);
			}
			
			score += UnitConfig.GetScore("skill") * activeSkill.GetRecharge();
			
			SetActiveSkill(null);
		}
	}
	
	/// <summary>
	/// Ignored while a skill is armed or a range ring is shown, so aiming is not interrupted.
	/// Focusing the hero sets cancelBgTouch to swallow the same tap on the ground.
	/// </summary>
	public void SetFocusUnit(Unit unit) {
		if(activeSkill != null ||  selectRing.activeSelf) {
			return;
		}
		SetSelectedObject(null);
		SetSelectedUnit(unit);

		if(unit is Hero) {
			SetFocusHero(true);
			cancelBgTouch = true;
		}
		unit.PlaySound("idle");
	}
	
	public Unit GetFocusUnit() {
		return selectedUnit;
	} 
	
	/// <summary>
	/// Taps are handled in priority order: the swallowed hero-focus tap, then move mode of a
	/// selected object, then an armed skill, then moving a focused hero. It returns false only when
	/// nothing used the tap. Any selected object consumes the tap even when it is not moving.
	/// </summary>
	public bool OnBackgroundClick(Vector3 point) {
		if(cancelBgTouch) {
			cancelBgTouch = false;
			return true;
		}
		selectRing.SetActive(false);
		
		if(selectedObject != null) {
			Barrack srcBarrack = selectedObject.GetComponent<Barrack>();
			if(srcBarrack != null) {
				if(srcBarrack.movingFlag) {
					// A rally tap is accepted up to 5 units past the range and pulled back onto
					// the range circle. With range 10, a tap 13 units away lands at 10 in the same
					// direction, and one 16 away is ignored. The point must also lie on a lane.
					float distance = Vector3.Distance(srcBarrack.transform.position, point);
					if(distance < srcBarrack.GetRange() + 5) {
						if(distance > srcBarrack.GetRange()) {
							point = srcBarrack.transform.position + (point - srcBarrack.transform.position).normalized * (float)srcBarrack.GetRange();
						}
						if(map.IsPointInPaths(point)) {
							srcBarrack.SetSpawnPoint(point);
							srcBarrack.UpdateSpawnPoint();
							
							moveFlag.transform.position = point + new Vector3(0, 1, 0); 
							moveFlag.Simulate(0);
							moveFlag.Play();
							
							achievementData.moveBarrack++;
							if(achievementData.moveBarrack == UnitConfig.achievementValue[AchievementData.TACTICIAN]) {
								achievementData.completed[AchievementData.TACTICIAN] = true;
								achievement.Show(AchievementData.TACTICIAN);
							}
						}
 					}
				}
				srcBarrack.movingFlag = false;
				return true;
			} 
			
			Citadel srcCitadel = selectedObject.GetComponent<Citadel>();
			if(srcCitadel != null) {
				if(srcCitadel.movingFlag) {
					float distance = Vector3.Distance(srcCitadel.transform.position, point);
					if(distance < srcCitadel.GetRange() + 5) {
						if(distance > srcCitadel.GetRange()) {
							point = srcCitadel.transform.position + (point - srcCitadel.transform.position).normalized * (float)srcCitadel.GetRange();
						}
						if(map.IsPointInPaths(point)) {
							srcCitadel.SetSpawnPoint(point);
							
							moveFlag.transform.position = point + new Vector3(0, 1, 0); 
							moveFlag.Simulate(0);
							moveFlag.Play();
						}
 					}
				}
				srcCitadel.movingFlag = false;
				return true;
			}
			
			Asemble asemble = selectedObject.GetComponent<Asemble>();
			if(asemble != null) {
				if(asemble.movingFlag) {
					float distance = Vector3.Distance(asemble.transform.position, point);
					if(distance < asemble.GetRangeOAM() + 5) {
						if(distance > asemble.GetRangeOAM()) {
							point = asemble.transform.position + (point - asemble.transform.position).normalized * (float)asemble.GetRangeOAM();
						}
						if(map.IsPointInPaths(point)) {
							asemble.SetSpawnPoint(point);
							
							moveFlag.transform.position = point + new Vector3(0, 1, 0); 
							moveFlag.Simulate(0);
							moveFlag.Play();
						}
 					}
				}
				towerDescription.gameObject.SetActive(false);
				asemble.movingFlag = false;
			}
			return true;
		}
		
		if(activeSkill != null) {
			// Overcharge targets the first enemy within 5 units of the tap that is visible through
			// the fog of war. The tap is consumed even when no enemy qualifies, and the skill then
			// stays armed.
			if(activeSkill is OverchargeSkill) {
				Collider[] colliders = Physics.OverlapSphere(point, 5);
				if(colliders.Length > 0) {
					foreach(Collider collider in colliders) {
						Enemy enemy = collider.GetComponent<Enemy>();
						if(enemy != null && fow.IsVisible(enemy.transform.position)) {
							((OverchargeSkill) activeSkill).Use(enemy);
							score += UnitConfig.GetScore("skill") * activeSkill.GetRecharge();
							if(activeSkill is OverchargeSkill) {
								achievementData.overChargeCount++;
								if(achievementData.overChargeCount == UnitConfig.achievementValue[AchievementData.AC_DC]) {
									achievementData.completed[AchievementData.AC_DC] = true;
									achievement.Show(AchievementData.AC_DC);
								}
							}
							SetActiveSkill(null);
							return true;
						}
					}
				} 
				return true;
			}
			
			// Other skills need a tap within path.radian of some lane's nearest point, and the
			// first lane that qualifies is used. Bombard lands on the tapped point, while other
			// skills snap to that nearest lane point. A tap off every lane leaves the skill armed.
			foreach(MapPath path in map.GetPaths()) {
				Vector3 closeLocation = Ulti.GetClosestPoint(point, path.points);
				float distance = Vector3.Distance(point, closeLocation);
				if(distance <= path.radian) {
					if(activeSkill is Bombard) {
						activeSkill.Use(point);
						if(!achievementData.completed[AchievementData.ARMAGEDON]) {
							AchievementData.bombardInMatchCount++;
							if(AchievementData.bombardInMatchCount == UnitConfig.achievementValue[AchievementData.ARMAGEDON]) {
								achievementData.completed[AchievementData.ARMAGEDON] = true;
								achievement.Show(AchievementData.ARMAGEDON);
							}
						}
						
						achievementData.bombardCount++;
						if(achievementData.bombardCount == UnitConfig.achievementValue[AchievementData.DEATH_FROM_ABOVE]) {
							achievementData.completed[AchievementData.DEATH_FROM_ABOVE] = true;
							achievement.Show(AchievementData.DEATH_FROM_ABOVE);
						}
					} else {
						activeSkill.Use(closeLocation);
					}
					score += UnitConfig.GetScore("skill") * activeSkill.GetRecharge();
					SetActiveSkill(null);
					break;
				}
			}
			
			return true;
		}
		
		// A focused hero moves only to a point on a lane. A tap off the lanes keeps it focused.
		if(hero != null && hero.IsFocusing()) {
			if(map.IsPointInPaths(point)) {
				hero.SetSpawnPosition(point);
				SetFocusHero(false);
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Clearing hides the ring, boards and tower description, and clears the unit selection unless
	/// the hero is focused. Choosing an object unfocuses the hero and disarms any skill, because
	/// these three selections are mutually exclusive.
	/// </summary>
	public void SetSelectedObject(GameObject obj) {
		if(obj == null) {
			if(selectedObject == null) {
				return;
			}
			selectRing.SetActive(false);
			
			HideIngameBoards();
			selectedObject = null;
			if(hero == null ||  !hero.IsFocusing()) {
				SetSelectedUnit(null);
			}
     		towerDescription.gameObject.SetActive(false);
		} else {
			if(hero != null) {
				SetFocusHero(false);
			}
			SetActiveSkill(null);
			selectedObject = obj;
		}
	}

	public void OnBuildingClick(Building building) {
		if(selectedUnit != null) {
			SetSelectedUnit(null);
		}

		objInfo.SetObject(building);
		objInfo.Show();
		building.PlaySound("idle");
	}
	
	public void OnBattleBtnClick(GameObject obj) {
		obj.SetActive(false);
		StartBattle();
	}

	/// <summary>
	/// Once hearts reach zero, later leaks are ignored. Each leak costs the enemy's lives value,
	/// clamped at zero, and reaching zero shows defeat. Its bounty is still paid out.
	/// </summary>
	public void OnLostEnemy(Enemy enemy) {
		if(heart > 0) {
			if(Options.options != null && Options.options.vibrate) {
				Handheld.Vibrate();
			}
			heart -= enemy.GetLive();
			if(heart <= 0) {	
				heart = 0;
				ShowResultBoard(false);
			}
			
			GetBonusGold(enemy.GetBounty());
		}
	}
	 
	/// <summary>
	/// Open boards are refreshed so their buy buttons reflect the new gold.
	/// </summary>
	public void GetBonusGold(int gold) {
		this.gold += gold;
		UpdateGameInfo();
		
		if(upgradeBoard.gameObject.activeSelf) {
			upgradeBoard.UpdateStatus(selectedObject.GetComponent<Building>(), levelConfig, this.gold);
		}
		if(buildBoard.gameObject.activeSelf) {
			buildBoard.UpdateStatus(levelConfig, this.gold);
		}
		if(specialSkillBoard.gameObject.activeSelf) {
			specialSkillBoard.UpdateStatus(selectedObject.GetComponent<Building>(), this.gold);
		}
		if(citadelBoard.gameObject.activeSelf) {
			citadelBoard.UpdateStatus(selectedObject.GetComponent<Citadel>(), this.gold);
		}
	}

	public Map GetMap() {
		return map;
	}
	
	/// <summary>
	/// Converts screen pixels to NGUI units using the height ratio, keeps the icon 60 units inside
	/// the edges, and pushes it out of two corner zones: below y 140 where x is under 360, and left
	/// of x 180 near the top.
	/// </summary>
	Vector3 GetScreenIncommingPos(Vector3 pos) {
		int padding = 60;
		pos = new Vector3(pos.x/Screen.height*root.manualHeight, pos.y/Screen.height*root.manualHeight, 0);
		if(pos.x > NGUIConfig.SCREEN_WIDTH - padding) {
			pos.x = NGUIConfig.SCREEN_WIDTH - padding;
		}
		if(pos.y > NGUIConfig.SCREEN_HEIGHT - padding) {
			pos.y = NGUIConfig.SCREEN_HEIGHT - padding;
		}
		
		if(pos.x < padding) {
			pos.x = padding;
		}
		if(pos.y < padding) {
			pos.y = padding;
		}
		if(pos.x < 360 && pos.y <= 140) {
			pos.y = 140;
		}
		if(pos.x < 180 && pos.y >= NGUIConfig.SCREEN_HEIGHT - 200) {
			pos.x = 180;
		}
		
		return pos;
	}
		
	
	/// <summary>
	/// The selection circle follows the selected unit. Waves are processed only while a battle
	/// runs. The hero's respawn counts down in scaled time, and the bar shows the remaining share:
	/// 4 seconds left of 10 fills 0.4. Victory needs the last group started, no enemies or dying
	/// objects left, hearts above zero, and no result shown yet.
	/// </summary>
	void Update() {
		if(selectedUnit != null) {
			selectUnitCircle.transform.position = selectedUnit.transform.position + new Vector3(0, 1, 0);
		} else if(selectUnitCircle.activeSelf) {
			selectUnitCircle.SetActive(false);
		}
		
		if(started && !level.IsFinish()) {
			UpdateEnemyWaves();
		} 
		
		if(hero != null && !hero.gameObject.activeSelf) {
			hero.respawnTime -= Time.deltaTime;
			rebornBar.fillAmount = hero.respawnTime / hero.respawn;
			if(hero.respawnTime < 0) {
				SetHeroAlive();
				rebornBar.gameObject.SetActive(false);
			}
		}
		
		if(lastGroupStarted && enemyGroup.childCount == 0 && heart > 0 && !finished && dieGroup.childCount == 0) {
			ShowResultBoard(true);
		}
		
		if(Input.GetKeyDown(KeyCode.Escape)) {
			NGUITools.SetActive(quitPopup, true);
			Time.timeScale = 0;
		}
	}

	/// <summary>
	/// Each shown lane icon sits at the clamped screen projection of its lane's first point. Its
	/// arrow is rotated by the signed angle from +x to the offset between the true and clamped
	/// positions, so it points at the off-screen entry. Earlier icons within 20 units push this one
	/// sideways by (count - 1.5) * 120 along the perpendicular: one overlap moves it -60 and two
	/// move it +60.
	/// </summary>
	public void UpdateIncommingGroup() {
		if(!incommingGroup.gameObject.activeSelf) {
			return;
		}
		
		MapPath[] paths = map.GetPaths();
		int numPath = map.GetPathCount();
	
		int laneId = 0, showedID = 0;
		foreach(MapPath path in paths) {
			Transform icon = incommingGroup.GetChild(laneId);
			if(icon.gameObject.activeSelf) {
				showedID = 0;
				Vector3 p1 = path.points[0];
				Vector3 screenPosition = Camera.mainCamera.WorldToScreenPoint(p1);
				screenPosition.z = 0;
				Vector3 newPosition = GetScreenIncommingPos(screenPosition);
			
				icon.localPosition = newPosition;
				
				Vector3 d1 = screenPosition - newPosition;
				float angle = Vector3.Angle(d1, new Vector3(100, 0, 0));
				if(d1.y < 0) {
					angle = - angle;
				}
				icon.GetComponent<IncommingButton>().arrow.transform.rotation = Quaternion.Euler(0, 0, angle);
				for(int i = 0; i < laneId; i++) {
					if(incommingGroup.GetChild(i).gameObject.activeSelf) {
						float delta = Vector3.Distance(newPosition, incommingGroup.GetChild(i).localPosition);
						if(delta < 20) {
							showedID++;
						}
					}
				}
				if(showedID > 0) {
					icon.localPosition += (showedID - 1.5f) * new Vector3(-d1.y, d1.x, 0).normalized * 120;
				}
			}
			laneId++;
		}
	}
	
	public void OnRestartBtnClick(GameObject obj) {
		ShowMenuIngame();
	}
	
	/// <summary>
	/// A locked skill or one that is not ready is ignored. Choosing the armed skill again disarms
	/// it, and choosing another swaps them. Arming clears the object selection.
	/// </summary>
	public void SetActiveSkill(Skill skill) {
		if(skill != null) {
			if(!skill.unlocked || !skill.CanUse()) {
				return;
			}
		} 
		if(activeSkill != null) {
			activeSkill.SetActive(false);
			if(activeSkill == skill) {
				activeSkill = null;
				return;
			} else {
				activeSkill = null;
			}
		}
		activeSkill = skill;
		if(activeSkill != null) {
			activeSkill.SetActive(true);
			SetSelectedObject(null);
		}
	}
	
	/// <summary>
	/// hero must exist. Focusing clears the object selection and armed skill, selects the hero and
	/// removes the hero tutorial hint on the first map.
	/// </summary>
	public void SetFocusHero(bool focus) {
		hero.SetFocus(focus);
		heroSelectedImage.SetActive(focus);
		if(focus) {
			SetSelectedObject(null);
			SetActiveSkill(null);
			SetSelectedUnit(hero);
			if(MapSelect.level == 0 && heroTutorial != null) {
				Destroy(heroTutorial);
			}
		} else {
			SetSelectedUnit(null);
		}
	}
	
	/// <summary>
	/// The circle turns green for a positive team and red for a negative one; team 0 keeps the last
	/// colour. Its scale is size * 10 with a floor of 40: size 3 gives 40 and size 6 gives 60. The
	/// info panel follows the selection.
	/// </summary>
	public void SetSelectedUnit(Unit unit) {
		selectedUnit = unit;
		if(unit != null) {
			MeshRenderer render = selectUnitCircle.GetComponent<MeshRenderer>();
			Material material = render.material;
			if(unit.GetTeam() > 0) {
				material.color = new Color(0, 255, 0, 1);
			} else if(unit.GetTeam() < 0) {
				material.color = new Color(255, 0, 0, 1);
			}
			
			selectUnitCircle.SetActive(true);
			
			selectUnitCircle.transform.position  = selectedUnit.transform.position + new Vector3(0, 1, 0);
			
			float scale = unit.GetSize() * 10;
			if(scale < 40) {
				scale = 40;
			}
			selectUnitCircle.transform.localScale = new Vector3(scale, 1, scale);
			
			objInfo.SetObject(unit);
			objInfo.Show();
		} else {
			objInfo.Hide();
		}
	}
	
	/// <summary>
	/// The button is disabled while the hero is dead, so taps do nothing until SetHeroAlive.
	/// </summary>
	public void OnHeroBtnClick() {
		if(heroBtn.GetComponent<UIImageButton>().enabled == false) {
			return;
		}
		SetFocusHero(!hero.IsFocusing());
	}
	
	/// <summary>
	/// Starts the countdown at the full respawn time, which Update decreases every frame.
	/// </summary>
	public void SetHeroDie() {
		SetFocusHero(false);
		
		heroBtn.GetComponent<UIImageButton>().enabled = false;
		hero.gameObject.SetActive(false);
		
		hero.respawnTime = hero.respawn;
		rebornBar.gameObject.SetActive(true);
		rebornBar.fillAmount = 1;
	}
	
	public void SetHeroAlive() {
		
		heroBtn.GetComponent<UIImageButton>().enabled = true;
		hero.SetHealth(hero.GetHealthMax());
		
		hero.gameObject.SetActive(true);
		hero.SetStatus(Unit.IDLE);
		
		hero.isDie = false;
	}
	
	public void UpdateHeroLevel() {
		heroGroup.transform.FindChild("LevelText").GetComponent<UILabel>().text = "" + hero.level;
	}
	
	/// <summary>
	/// Among non-boss enemies standing exactly at ground height, returns the one with the lowest
	/// GetLastIndex value. On a tie the first one found in enemyGroup wins. Returns null when none
	/// qualify.
	/// </summary>
	public Enemy GetLastEnemyNotBoss() {
		Enemy lastEnemy = null;
		for(int i = 0; i < enemyGroup.childCount; i++) {
			Enemy enemy = enemyGroup.GetChild(i).GetComponent<Enemy>();
			if(enemy != null && !enemy.IsBoss()) {
				if(enemy.transform.position.y == 0) { 
					int lastIndex = enemy.GetLastIndex();
					if(lastEnemy == null || lastIndex < lastEnemy.GetLastIndex()) {
						lastEnemy = enemy;
					}
				}
			}
		}
		return lastEnemy;
	}
	
	/// <summary>
	/// Like GetLastEnemyNotBoss, but includes bosses and any enemy at or above ground height.
	/// </summary>
	public Enemy GetLastEnemy() {
		Enemy lastEnemy = null;
		for(int i = 0; i < enemyGroup.childCount; i++) {
			Enemy enemy = enemyGroup.GetChild(i).GetComponent<Enemy>();
			if(enemy != null) {
				if(enemy.transform.position.y >= 0) {
					int lastIndex = enemy.GetLastIndex();
					if(lastEnemy == null || lastIndex < lastEnemy.GetLastIndex()) {
						lastEnemy = enemy;
					}
				}
			}
		}
		return lastEnemy;
	}
	
	/// <summary>
	/// Random.Range with integers excludes the upper bound, so any child index can be picked. An
	/// empty group returns null.
	/// </summary>
	public Unit GetRandomAlly() {
		int numChild =  allyGroup.GetChildCount();
		if(numChild == 0) {
			return null;
		}
		int index = Random.Range(0, numChild);
		return allyGroup.GetChild(index).GetComponent<Unit>();
	}
	
	public Enemy GetRandomEnemy() {
		int numChild =  enemyGroup.GetChildCount();
		if(numChild == 0) {
			return null;
		}
		int index = Random.Range(0, numChild);
		return enemyGroup.GetChild(index).GetComponent<Enemy>();
	}
	
	public float GetBattleTime() {
		return battleTime;
	}
	
	/// <summary>
	/// Equality fires only when the count hits the target exactly. The same pattern is used by
	/// other counters that grow by one.
	/// </summary>
	public void OnSniperHeadShot() {
		achievementData.headShotCount++;
		if(achievementData.headShotCount == UnitConfig.achievementValue[AchievementData.HEAD_SHOT]) {
			achievementData.completed[AchievementData.HEAD_SHOT] = true;
			achievement.Show(AchievementData.HEAD_SHOT);
		}
	}
	
	public void OnEntrapEnemies(int count) {
		achievementData.entrapCount += count;
		if(!achievementData.completed[AchievementData.ENTANGLED] && achievementData.entrapCount >= UnitConfig.achievementValue[AchievementData.ENTANGLED]) {
			achievementData.completed[AchievementData.ENTANGLED] = true;
			achievement.Show(AchievementData.ENTANGLED);
		}
	}
	
	public void OnUseDeathRay() {
		achievementData.deathRayCount++;
		if(!achievementData.completed[AchievementData.DUST_TO_DUST] && achievementData.deathRayCount >= UnitConfig.achievementValue[AchievementData.DUST_TO_DUST]) {
			achievementData.completed[AchievementData.DUST_TO_DUST] = true;
			achievement.Show(AchievementData.DUST_TO_DUST);
		}
	}
	
	public void OnUnitDieByAmmo() {
		achievementData.burnAmmoCount++;
		if(!achievementData.completed[AchievementData.TOXICITY] && achievementData.burnAmmoCount >= UnitConfig.achievementValue[AchievementData.TOXICITY]) {
			achievementData.completed[AchievementData.TOXICITY] = true;
			achievement.Show(AchievementData.TOXICITY);
		}
	}

	public void OnTeleportEnemies(int count) {
		achievementData.teleportCount += count;
		if(!achievementData.completed[AchievementData.BEAM_ME_UP_SCOTTY] && achievementData.teleportCount >= UnitConfig.achievementValue[AchievementData.BEAM_ME_UP_SCOTTY]) {
			achievementData.completed[AchievementData.BEAM_ME_UP_SCOTTY] = true;
			achievement.Show(AchievementData.BEAM_ME_UP_SCOTTY);
		}
	}
	
	public void OnUseEMP(int count) {
		achievementData.empCount += count;
		if(!achievementData.completed[AchievementData.SHEPHERED] && achievementData.empCount >= UnitConfig.achievementValue[AchievementData.SHEPHERED]) {
			achievementData.completed[AchievementData.SHEPHERED] = true;
			achievement.Show(AchievementData.SHEPHERED);
		}
	}
	
	public void OnProductOAM() {
		achievementData.oamCount++;
		if(!achievementData.completed[AchievementData.ELEMENTALIST] && achievementData.oamCount >= UnitConfig.achievementValue[AchievementData.ELEMENTALIST]) {
			achievementData.completed[AchievementData.ELEMENTALIST] = true;
			achievement.Show(AchievementData.ELEMENTALIST);
		}
	}
	
	public void OnUseHighAim() {
		achievementData.highAimCount++;
		if(!achievementData.completed[AchievementData.AXE_RAIN] && achievementData.highAimCount >= UnitConfig.achievementValue[AchievementData.AXE_RAIN]) {
			achievementData.completed[AchievementData.AXE_RAIN] = true;
			achievement.Show(AchievementData.AXE_RAIN);
		}
	}
	
	/// <summary>
	/// The counter is static and per match; StartBattle resets it.
	/// </summary>
	public void OnShinobiKillEnemy() {
		AchievementData.shinobiKillMatchCount++;
		if(!achievementData.completed[AchievementData.ENTERTAINED] && AchievementData.shinobiKillMatchCount >= UnitConfig.achievementValue[AchievementData.ENTERTAINED]) {
			achievementData.completed[AchievementData.ENTERTAINED] = true;
			achievement.Show(AchievementData.ENTERTAINED);
		}
	}
	
	public void OnUseRepair(int heal) {
		achievementData.healDrakeHealth += heal;
		if(!achievementData.completed[AchievementData.MEDIC] && achievementData.healDrakeHealth >= UnitConfig.achievementValue[AchievementData.MEDIC]) {
			achievementData.completed[AchievementData.MEDIC] = true;
			achievement.Show(AchievementData.MEDIC);
		}
	}
	
	public void OnUseSplash() {
		achievementData.useSplashCount++;
		if(!achievementData.completed[AchievementData.HOLY_CHORUS] && achievementData.useSplashCount >= UnitConfig.achievementValue[AchievementData.HOLY_CHORUS]) {
			achievementData.completed[AchievementData.HOLY_CHORUS] = true;
			achievement.Show(AchievementData.HOLY_CHORUS);
		}
	}
	
	public void OnUseRocket() {
		achievementData.useRocketCount++;
		if(!achievementData.completed[AchievementData.ROCKETEER] && achievementData.useRocketCount >= UnitConfig.achievementValue[AchievementData.ROCKETEER]) {
			achievementData.completed[AchievementData.ROCKETEER] = true;
			achievement.Show(AchievementData.ROCKETEER);
		}
	}
	
	public void OnUseCluster() {
		achievementData.useClusterCount++;
		if(!achievementData.completed[AchievementData.CLUSTERED] && achievementData.useClusterCount >= UnitConfig.achievementValue[AchievementData.CLUSTERED]) {
			achievementData.completed[AchievementData.CLUSTERED] = true;
			achievement.Show(AchievementData.CLUSTERED);
		}
	}
	
	/// <summary>
	/// Both thresholds are checked independently, so one large level jump can award both
	/// achievements.
	/// </summary>
	public void OnHeroUpgradeLevel(int level) {
		if(!achievementData.completed[AchievementData.CHAMPION_OF_LINIREA] 
			&& level >= UnitConfig.achievementValue[AchievementData.CHAMPION_OF_LINIREA]) {
			achievementData.completed[AchievementData.CHAMPION_OF_LINIREA] = true;
			achievement.Show(AchievementData.CHAMPION_OF_LINIREA);
		}
		if(!achievementData.completed[AchievementData.LEGEND_OF_LINIREA] 
			&& level >= UnitConfig.achievementValue[AchievementData.LEGEND_OF_LINIREA]) {
			achievementData.completed[AchievementData.LEGEND_OF_LINIREA] = true;
			achievement.Show(AchievementData.LEGEND_OF_LINIREA);
		}
	}
	
	/// <summary>
	/// Slides the entry 100 units left. When the slide ends, OnHideEnenmyButtonFinish removes the
	/// entry and closes the gap.
	/// </summary>
	void DestroyEnemyButton(GameObject button) {
		TweenPosition tweenPosition = button.GetComponent<TweenPosition>();
		tweenPosition.from = button.transform.localPosition;
		tweenPosition.to = tweenPosition.from + new Vector3(-100, 0, 0);
		tweenPosition.Reset();
		tweenPosition.Play(true);
		tweenPosition.onFinished = OnHideEnenmyButtonFinish;
	}
	
	/// <summary>
	/// Auto-dismisses an entry after 20 seconds of scaled time. The null check covers entries
	/// already dismissed by a tap.
	/// </summary>
	IEnumerator DestroyEnemyButtonDelay(GameObject button) {
		yield return new WaitForSeconds(20);
		if(button != null) {
			DestroyEnemyButton(button);
		}
	}
	
	/// <summary>
	/// Destroy takes effect at the end of the frame, so the finished entry is still among the
	/// children. Its own y is never below itself, so only the entries below it slide up 120 to fill
	/// its place.
	/// </summary>
	void OnHideEnenmyButtonFinish(UITweener tweener) {
		Destroy(tweener.gameObject);
		bool finishFlag = false;
		for(int i = 0; i < newEnemyGroup.GetChildCount(); i++) {
			if(newEnemyGroup.GetChild(i).localPosition.y < tweener.transform.localPosition.y) {
				GameObject newButton = newEnemyGroup.GetChild(i).gameObject;
				TweenPosition tweenPosition = newButton.GetComponent<TweenPosition>();
				tweenPosition.from = newButton.transform.localPosition;
				tweenPosition.to = tweenPosition.from + new Vector3(0, 120, 0);
				tweenPosition.Reset();
				tweenPosition.Play(true);
			}
		}
	}
	
	/// <summary>
	/// Entries stack downward 120 units apart from y -220, based on how many are already shown; the
	/// third sits at -460. Each slides 110 units in from x -55. The entry is named after the enemy,
	/// which OnNewEnemyButtonClick reads back.
	/// </summary>
	public void OnNewEnemyApear(int id) {
		GameObject obj = Instantiate(newEnemyBtn) as GameObject;
		obj.transform.parent = newEnemyGroup;
		obj.transform.localScale = new Vector3(1, 1, 1);
		
		string name = UnitConfig.GetUnitNameById(id);
		obj.name = name;
		StartCoroutine(DestroyEnemyButtonDelay(obj));
		UISprite icon = obj.transform.FindChild("Icon").GetComponent<UISprite>();
		icon.spriteName = name;
		
		obj.transform.localPosition = new Vector3(-55, -220 - (newEnemyGroup.GetChildCount() - 1) * 120, 0);
		TweenPosition tweenPosition = obj.GetComponent<TweenPosition>();
		tweenPosition.from = obj.transform.localPosition;
		tweenPosition.to = tweenPosition.from + new Vector3(110, 0, 0);
		tweenPosition.enabled = true;
		obj.GetComponentInChildren<UIButtonMessage>().target = gameObject;
		
		if(id == UnitConfig.achievementValue[AchievementData.WHATS_THAT]) {
			if(!achievementData.completed[AchievementData.WHATS_THAT]) {
				achievementData.completed[AchievementData.WHATS_THAT] = true;
				achievement.Show(AchievementData.WHATS_THAT);
			}
		}
	}
	
	/// <summary>
	/// Taps are ignored while the entry is still sliding. The tapped button is a child of the
	/// entry, so the enemy name and the tween are taken from its parent. The detail board pauses
	/// the game, and the entry is dismissed.
	/// </summary>
	public void OnNewEnemyButtonClick(GameObject button) {
		TweenPosition tweenPosition = button.transform.parent.GetComponent<TweenPosition>();
		if(tweenPosition.enabled) {
			return;
		}
		
		string enemyName = button.transform.parent.name;
		
		NewEnemyBoard board = newEnemyBoard.GetComponent<NewEnemyBoard>();
		board.icon.spriteName = enemyName + "_large";
		Dictionary<string, object> config = UnitConfig.GetUnitDisplay(enemyName);
		board.name.text = (string) config["name"];
		board.description.text = (string) config["description"];
		board.Show();
		Time.timeScale = 0;
		
		DestroyEnemyButton(button.transform.parent.gameObject); 
	}
	
	public void ShowNewSkillBoard(string name) {
		NewEnemyBoard board = newEnemyBoard.GetComponent<NewEnemyBoard>();
		board.icon.spriteName = name + "_large";
		Dictionary<string, object> config = UnitConfig.GetSkillConfig(name);
		Dictionary<string, object> display = config["display"] as Dictionary<string, object>;
		board.name.text = (string) display["name"];
		board.description.text = (string) display["description"];
		board.Show();
		Time.timeScale = 0;
	}
	
	/// <summary>
	/// Skipped in debug runs, and skipped entirely, not retried, while the loading screen is
	/// active. The sprite is built from the type and level: type 2 at level 3 gives
	/// "ranged_3_large". The display name uses level - 1, because building levels are zero-based.
	/// </summary>
	public IEnumerator ShowNewTowerBoard(int type, int level, float delay) {
		yield return new WaitForSeconds(delay);
		if(levelDebug > 0) {
			yield break;
		}
		if(LoadingGroup.instance == null || !LoadingGroup.instance.gameObject.activeSelf) {
			string[] buildingType = {"barrack", "ranged", "artillery", "energy"};
			string name = Building.GetBuildingName(type, level - 1);

			NewEnemyBoard board = newEnemyBoard.GetComponent<NewEnemyBoard>();
			board.icon.spriteName = buildingType[type - 1] + "_" + level + "_large";
			
			Dictionary<string, object> display; 
			if(type == Building.BUILDING_BARRACK) {
				display = UnitConfig.GetBarrackDisplay(name);
			} else {
				display = UnitConfig.GetTowerDisplay(name);
			}
			board.name.text = (string) display["name"];
			board.description.text = (string) display["description"];
			board.Show();
			Time.timeScale = 0;
		}
	}
	
	/// <summary>
	/// Kills add score weighted by the enemy's lives, and a live hero within 20 units gets credit.
	/// Each achievement branch returns after one award, so a kill grants at most one. The boss
	/// checks run only when the kill count matched none of the milestones.
	/// </summary>
	public void OnEnemyDie(Enemy enemy) {
		score += UnitConfig.GetScore("kill") * enemy.GetLive();
		if(hero != null && hero.gameObject.activeSelf) {
			float distance = Vector3.Distance(enemy.transform.position, hero.transform.position);
			if(distance < 20) {
				hero.OnKillEnemy(enemy);
			}
		}
		
		if(achievementData != null) {
			achievementData.enemiesCount++;
			if(achievementData.enemiesCount == UnitConfig.achievementValue[AchievementData.FIRST_BLOOD]) {
				achievementData.completed[AchievementData.FIRST_BLOOD] = true;
				achievement.Show(AchievementData.FIRST_BLOOD);
				return;
			} else if(achievementData.enemiesCount == UnitConfig.achievementValue[AchievementData.BLOOD_LUST]) {
				achievementData.completed[AchievementData.BLOOD_LUST] = true;
				achievement.Show(AchievementData.BLOOD_LUST);
				return;
			} else if(achievementData.enemiesCount == UnitConfig.achievementValue[AchievementData.TERMINATOR]) {
				achievementData.completed[AchievementData.TERMINATOR] = true;
				achievement.Show(AchievementData.TERMINATOR);
				return;
			} else {
				if(enemy.IsBoss()) {
					achievementData.bossCount++;
					if(!achievementData.completed[AchievementData.NUTS_AND_BOLTS]
						&& enemy.name == UnitConfig.GetBossName(UnitConfig.achievementValue[AchievementData.NUTS_AND_BOLTS] - 1)) {
						achievementData.completed[AchievementData.NUTS_AND_BOLTS] = true;
						achievement.Show(AchievementData.NUTS_AND_BOLTS);
						return;
					}
					if(!achievementData.completed[AchievementData.IS_HE_DEAD]
						&& enemy.name == UnitConfig.GetBossName(UnitConfig.achievementValue[AchievementData.IS_HE_DEAD] - 1)) {
						achievementData.completed[AchievementData.IS_HE_DEAD] = true;
						achievement.Show(AchievementData.IS_HE_DEAD);
						return;
					}
					if(!achievementData.completed[AchievementData.THIS_IS_THE_END]
						&& enemy.name == UnitConfig.GetBossName(UnitConfig.achievementValue[AchievementData.THIS_IS_THE_END] - 1)) {
						achievementData.completed[AchievementData.THIS_IS_THE_END] = true;
						achievement.Show(AchievementData.THIS_IS_THE_END);
						return;
					}
				}
			}
		}
	}
	
	public void ShowAchievement(int id) {
	
	}
	
	/// <summary>
	/// Plays only when sound is enabled in Options, with at most three live copies of the same
	/// clip. Each sound object is destroyed after 2 seconds of scaled time, whatever the clip
	/// length, and its count is released then.
	/// </summary>
	public void PlaySound(string name, Vector3 position) {
		if(Options.options == null || Options.options.sound == false) {
			return;
		}
		
		if(!audioPlaying.ContainsKey(name)) {
			audioPlaying[name] = 0;
		} else if(audioPlaying[name] >= 3 ) {
			return;
		} 
	
		GameObject soundObj = Instantiate(GetPrefabs("SoundObject")) as GameObject;
		soundObj.transform.parent =  audioManager;
		AudioSource audioSource = soundObj.GetComponent<AudioSource>();
		audioSource.clip = GetAudioClip(name);
		audioSource.Play();
		soundObj.transform.position = position;
		
		audioPlaying[name] ++;
		StartCoroutine(DestroySound(soundObj, name));
	}
	
	IEnumerator DestroySound(GameObject soundObj, string name) {
		yield return new WaitForSeconds(2);
		Destroy(soundObj);
		audioPlaying[name]--;
	}
	
	public void OnQuitCandelButtonClick() {
		NGUITools.SetActive(quitPopup, false);
		Time.timeScale = 1;
	}
	
	public void OnQuitOkButtonClick() {
		Application.Quit();
	} 
	
	/// <summary>
	/// Progress is saved when the app goes to the background.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if(pause) {
			MapSelect.SaveData();
		}
	}
	
	void OnApplicationQuit() {
		MapSelect.SaveData();
	}
	
}
