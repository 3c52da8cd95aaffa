/*
 * Hero unit built from a per-hero config found by its object name plus per-level entries; SetLevel
 * loads a level's stats and adds or levels the skill components named by its skill keys, and kill
 * bounties fill experience toward the next level. SetSpawnPosition pairs barrier entry and exit
 * hits on the way to a destination, and OnMoveComplete routes the hero around each barrier group
 * before heading there. On death it reverts Fortify and Frenzy buffs and may roll Reborn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Hero : AllyUnit
{
		private List<RaycastHit> hitList = new List<RaycastHit> ();
		/// <summary>
		/// Hero ids are 1-based indexes into this array; 0 means none.
		/// </summary>
		public static string[] HERO_NAMES = new string[] {"Assault", "Recon", "Engineer", "Support", "HeavyGunner", "Marksman"};

		Dictionary<string, object> config;
		Dictionary<string, object> skillConfig;
		string[] skills;
		List<object> levels;
		public bool isDie;
		bool focusing;
		public int respawn;
		public float respawnTime;
		public int level;
		public int experian;
		int experianMax;
		
		protected int reflect;

		bool onBlock;
		/// <summary>
		/// Index in hitList of the hit being routed; blockPoints holds the remaining waypoints
		/// around the current group, null until computed.
		/// </summary>
		int hitIndex;
		BlockGroup blockGroup;
		List<Vector3> blockPoints;


		public UISprite heroHealthBar;
		public UISprite heroExperianBar;
		public UISprite rebornBar;

		public override void Start ()
		{
				base.Start ();
				this.UpdateHeroConfig ();
				this.SetLevel (1);
				this.fogOfWarRevealer.radius = range + 10;
				displayName = base.name;
		}

		void UpdateHeroConfig ()
		{
				config = UnitConfig.GetHeroConfig (base.name);
				levels = config ["levels"] as List<object>;
				skillConfig = config ["skills"] as Dictionary<string, object>;
				skills = new string[skillConfig.Count];
				skillConfig.Keys.CopyTo (skills, 0);

				attackGround = true;
				speed = (int)((long)config ["speed"]);
				// Provisional; SetLevel overwrites health and healthMax from the level entry.
				healthMax = this.health;
				rof = (float)((double)config ["rof"]);
				range = (int)((long)config ["range"]);
				SetSeeRange (range + 5);
				SetMoveRange (Unit.MOVE_RANGE);
				if (config.ContainsKey ("aoe")) {
						aoe = (int)((long)config ["aoe"]);
				}
				
				object t;
				if (config.TryGetValue ("reflect", out t)) {
					reflect = (int)((long)t);
				}
				
				if (config.ContainsKey ("blink")) {
					blinkRange = (int)((long)config ["blink"]);
				}

				if (config.ContainsKey ("attackair")) {
						attackAir = (bool)config ["attackair"];
				}
				// Regen is stored as an integer percent: 150 gives a rate of 1.5.
				this.regenRate = (int)((long)config ["regen"]) / 100f;
				if (config.ContainsKey ("sound")) {
						soundConfig = config ["sound"] as Dictionary<string, object>;
				}
		}


		public void SetLevel (int level)
		{
				this.level = level;
				UpdateLevelConfig ();
				gameManager.UpdateHeroLevel ();
		}

		public void UpgradeLevel ()
		{
				// At the last configured level this is a no-op.
				if (level == levels.Count) {
						return;
				}
				this.SetLevel (level + 1);
				// Surplus experience is discarded: 105 of 100 leaves 0 at the new level.
				experian = 0;
				gameManager.OnHeroUpgradeLevel (level);
		}


		public int GetLevel ()
		{
				return this.level;
		}

		void UpdateLevelConfig ()
		{
				var data = levels [level - 1] as Dictionary<string, object>;
				health = (int)((long)data ["health"]);
				healthMax = health;
				var d = data ["damage"] as List<object> ;
				damageMin = ((int)((long)d [0]));
				damageMax = ((int)((long)d [1]));
				armor = (int)((long)data ["armor"]);

				respawn = (int)((long)data ["respawn"]);
				experianMax = (int)((long)data ["experian"]);

				// Each skill key must name a HeroSkill component type and appear in every level
				// entry; a level of 0 neither adds the skill nor changes an existing one.
				foreach (var s in skills) {
						int skillLevel = (int)((long)data [s]);
						if (skillLevel > 0) {
								HeroSkill skill = null;
								if (this.GetComponent (s) == null) {
										skill = this.gameObject.AddComponent (s) as HeroSkill;
										var config = skillConfig [s] as List<object>;
										// Config and name are set before SetLevel, whose
										// UpdateLevelData indexes levelConfig, and before the
										// component's Start, which looks up a child by skillName.
										skill.SetLevelConfig (config);
										skill.skillName = s;
								}
								skill = this.gameObject.GetComponent (s) as HeroSkill;
								skill.SetLevel (skillLevel);
						}
				}
		}

		public void SortHitList (RaycastHit[] hits, Vector3 origin)
		{
				for (int i = 0; i < hits.Length - 1; i ++) {
						for (int j = i + 1; j < hits.Length; j ++) {
								if (Vector3.Distance (origin, hits [i].point) > Vector3.Distance (origin, hits [j].point)) {
										RaycastHit hit = hits [j];
										hits [j] = hits [i];
										hits [i] = hit;
								}
						}
				}
		}

		public override void SetSpawnPosition (Vector3 spawnPos)
		{
				hitList.Clear ();
				var d = Vector3.Distance (this.transform.position, spawnPos);
				var dir = spawnPos - this.transform.position;

				Vector3 deltaDir = Vector3.zero;
				if (blockGroup != null) {
						// While already routing around a group, the ray starts 3 units behind the
						// hero, so it can hit surfaces up to 3 units back; sorting still measures
						// from the hero itself.
						deltaDir = -dir.normalized * 3;
				}
				var hits = Physics.RaycastAll (this.transform.position + deltaDir, dir, d, gameManager.blockLayer.value);
				var len = hits.Length;
				this.SortHitList (hits, this.transform.position);
				if (len > 1) {
						for (int i = 0; i < hits.Length - 1; i ++) {
								//如果两个hit点在同一个拼接barrier上
								if (i == 0) {
										hitList.Add (hits [i]);
								}

								if (hits [i].transform.parent == hits [i + 1].transform.parent){
									var delta = Vector3.Distance(hits[i].point, hits[i+1].point);
									if (delta < 3) { //两个碰撞点是同一块barrier ,跳过
										continue;
									}
								}
								hitList.Add (hits [i + 1]);
								
								// Example: hits A1, B1, B2 with B1 and B2 on one parent give [A1],
								// then [A1, B1] trimmed to [B1], then [B1, B2].
								if (hitList.Count % 2 == 0 && hitList[hitList.Count -1].transform.parent != hitList[hitList.Count -2].transform.parent) {
										//确保最后一点一定是起点终点配对出现
										hitList.RemoveAt (hitList.Count - 2);
								}
						}
						
				}
				
				//如果是起点终点模式
				if (hitList.Count > 1) {
						// An odd count means an unpaired crossing: the order is ignored with no
						// move, flag or status change.
						if (hitList.Count % 2 == 1) {
					return;
						}
						hitIndex = 0;
						this.MoveTo (hitList [hitIndex].point);
						blockGroup = hitList [hitIndex].transform.parent.GetComponent<BlockGroup> ();
						blockPoints = null;
						onBlock = true;
				} else {
			
						blockGroup = null;
						blockPoints = null;
						this.MoveTo (spawnPos);
				}
				this.spawnPos = spawnPos;
				gameManager.moveFlag.transform.position = spawnPos + new Vector3 (0, 1, 0);
				gameManager.moveFlag.Simulate (0);
				gameManager.moveFlag.Play ();

				if (this.target != null && this.target.GetTarget () == this) {
						this.target.SetTarget (null);
						this.target = null;
				}
				// Skills check this status to hold fire while the hero travels.
				SetStatus (Unit.SPAWING);
				originPoint = spawnPos;
		}

		public override void OnMoveComplete ()
		{
				if (blockGroup != null) {
						if (blockPoints == null) {
								// On reaching an entry point, the group supplies waypoints from
								// entry to exit and hitIndex moves to the exit hit.
								blockPoints = blockGroup.GetPath (hitList [hitIndex].point, hitList [hitIndex + 1].point, hitList [hitIndex].collider as BoxCollider, hitList [hitIndex + 1].collider as BoxCollider);
								hitIndex ++;
						}
						MoveTo (blockPoints [0]);
						blockPoints.RemoveAt (0);
						// Waypoints go one per completed move; when spent, hitIndex moves to the
						// next pair's entry. With four hits: 0 to 1 for the first group, then 2 to
						// 3, then 4 is past Count - 1 and the hero heads to the destination.
						if (blockPoints.Count == 0) {
								blockPoints = null;
								hitIndex ++;
								if (hitIndex >= hitList.Count - 1) {
										blockGroup = null;
										MoveTo (spawnPos);
								} else {
										blockGroup = hitList [hitIndex].transform.parent.GetComponent<BlockGroup> ();
										MoveTo (hitList [hitIndex].point);
								}
						}
						return;
				}
				base.OnMoveComplete ();
		}
		
		public override void OnAttacked (int damage, int damageType){
			base.OnAttacked(damage, damageType);
			if (reflect > 0 && target != null) {
				// Reflect is a percent of damage taken, floored: 20 of 47 sends 9 back to the
				// current target.
				int r = Mathf.FloorToInt(reflect * 1f * damage / 100);
				target.OnAttacked(r);
			}
		}

		public override void Update ()
		{
				if (died) {
						return;
				}
				base.Update ();
				heroHealthBar.fillAmount = 1f * health / healthMax;
				heroExperianBar.fillAmount = 1f * experian / experianMax;
		}

		public override void StartAttack ()
		{
				base.StartAttack ();
		}

		public void SetFocus(bool focus) {
			focusing = focus;
		}

		public void OnKillEnemy(Enemy enemy) {
			this.experian += enemy.GetBounty();
			// Strictly greater, so exactly reaching the cap does not level; at most one level is
			// gained per kill.
			if (this.experian > this.experianMax) {
				this.UpgradeLevel();
			}
		}

		public bool IsFocusing() {
			return focusing;
		}
		
		public override void SetDie ()
		{
				if (isDie) {
						return;
				}
				isDie = true;
				if (target != null) {
						if (target.GetTarget () == this) {
								target.SetTarget (null);
						}
						this.SetTarget (null);
				}
				var fortify = this.GetComponent ("Fortify") as Fortify;
				if (fortify != null) {
						fortify.UnBuff ();
				}
				var frenzy = this.GetComponent ("Frenzy") as Frenzy;
				if (frenzy != null) {
						frenzy.UnBuff ();
				}
				if (healthBar != null) {
						healthBar.gameObject.SetActive (false);
				}
				var reborn = this.GetComponent("Reborn") as Reborn;
				gameManager.SetHeroDie ();
				if (reborn != null) {
						// Chance is a percent: with 30, a roll below 30 out of 0 to 100 sets
						// respawnTime to 1.
						float r = UnityEngine.Random.value * 100;
						if (r < reborn.GetChance ()) {
								respawnTime = 1;
						}
				}
				InitDieAnim();
		}


		public static int GetHeroIdByName (string name)
		{
				for (int i = 1; i <= HERO_NAMES.Length; i ++) {
						if (name == HERO_NAMES [i - 1]) {
								return i;
						}
				}
				return 0;
		}

		public static string GetHeroNameById (int id)
		{
				if (id == 0) {
						return null;
				}
				// Valid ids are 1 to HERO_NAMES.Length; other non-zero ids throw
				// IndexOutOfRangeException.
				return HERO_NAMES [id - 1];
		}
}
