/*
 * Spawns copies of a named unit on a timer, with at most max alive at once. Each copy follows this
 * Enemy's path from its current index and is parented under the enemy group.
 */
using UnityEngine;

public class Product : UnitSkill {

	public string unitName;
	public int time;
	public int max;

	float productTime;
	Enemy self;
	Enemy[] units;
	
	public override void Start() {
		base.Start();
		unitName = (string)skillData["unit"];
		time = (int)(long)skillData["time"];
		max = (int)(long)skillData["max"];

		units = new Enemy[max];

		self = gameObject.GetComponent<Enemy> ();
		productTime = time;
	}
	
	public override void Update() {
		// When every slot is filled, productTime stays at or below zero, so the loop retries each
		// frame and plays no sound until a spawned unit is destroyed and its slot reads as null.
		if (productTime <= 0) {
			for(int i = 0; i < max; i++)
			{				
				if(units[i] == null)
				{
					GameObject en = Instantiate (GameManager.GetPrefabs (unitName), transform.position, transform.rotation) as GameObject;
					en.name = unitName;
					en.transform.position = transform.position;

					units[i] = en.GetComponent<Enemy>();
					units[i].SetPath(self.GetPath());
					units[i].SetPathIndex(self.GetPathIndex());
					productTime = time;
					units[i].transform.parent = self.gameManager.enemyGroup;
					break;
				}
			}

			if(productTime > 0 && skillData.ContainsKey("sound")) {
				string path = (string)skillData["sound"];
				gameManager.PlaySound(path, transform.position);
			}
		}
		else {
			productTime -= Time.deltaTime;
		}
	}
}
