/*
 * Barrack that sets its name to "Bunker" and its unit to "Guardmen" before the base Start loads
 * the config. Its spawn skips GameManager's ally-spawn notification.
 */
using UnityEngine;

public class Bunker : Barrack {
	public override void Start () {
		name = "Bunker";
		unitName = "Guardmen";
		base.Start ();
	}

	protected override AllyUnit SpawUnit(){
		GameObject unitObject = Instantiate(GameManager.GetPrefabs(unitName),
		                                   transform.position, 
		                                   Quaternion.identity) as GameObject;
		return unitObject.GetComponent<AllyUnit>();
	}
	
	public override void Update () {
		base.Update ();
	}
}
