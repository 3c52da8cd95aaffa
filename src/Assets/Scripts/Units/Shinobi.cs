using UnityEngine;

public class Shinobi : AllyUnit {

	// Use this for initialization
	public Shinobi () {
	}
	
	public override void Start () {
		
		// Base setup runs first, and these stats are applied after it.
		base.Start ();
		speed =6;
		SetDamage(8,12);
		SetRange(10);
		armor =1;
	}
	
	// Update is called once per frame
	public override void Update () {
		base.Update();
	}
}
