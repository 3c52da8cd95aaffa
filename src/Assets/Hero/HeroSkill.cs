/*
 * Base for hero skills, added to the hero by name: Start finds the owning Hero and enables the
 * hero's child named skillName, keeping its particle system; SetLevelConfig must come before
 * SetLevel, since subclasses read levelConfig[level - 1] in UpdateLevelData.
 */
using UnityEngine;

public class HeroSkill : MonoBehaviour
{
	public string skillName;
		protected Hero hero;
		protected int level;
		protected System.Collections.Generic.List<object> levelConfig;
		protected ParticleSystem particleSystem;
		
		public virtual void Start ()
		{
			this.hero = this.GetComponent<Hero>();
			var trans = hero.transform.FindChild(this.skillName);
			if (trans != null) {
					trans.gameObject.SetActive(true);
					particleSystem = trans.GetComponent<ParticleSystem>();
			}
		}
		
		public virtual void Update ()
		{
		}
		
		public void SetLevel (int level)
		{
				this.level = level;
				UpdateLevelData ();
		}

		public virtual void UpdateLevelData() {
			 
		}

		public void SetLevelConfig (System.Collections.Generic.List<object> skillData)
		{
			this.levelConfig = skillData;
		}
}
