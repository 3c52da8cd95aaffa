using UnityEngine;

public class BuildingConfig : MonoBehaviour {
	/// <summary>
	/// Fixed values by name: cost 230 for FlakCanon, 70 for Bunker, 20 otherwise; respawn 10 for
	/// Bunker, 20 otherwise.
	/// </summary>
	public static int GetCost(string name){
		if (name.Equals("FlakCanon")){
			return 230;
		}else if (name.Equals("Bunker")){
			return 70;
		}
		return 20;
	}
	public static int GetRespawTime(string name){
		if (name.Equals("Bunker")){
			return 10;
		}
		return 20;
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
