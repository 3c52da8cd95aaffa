/*
 * Records which enemy types the player has met, one flag per UnitConfig.ENEMY_COUNT, and a level
 * for each of four towers, starting at 1. It converts both to and from MiniJSON as a string or as
 * a dictionary, and all four forms carry the same two keys.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

[System.Serializable]
public class EncyclopediaData
{
	public int[] towers;
	public bool[] units;

	public EncyclopediaData ()
	{
		towers = new int[4];
		for(int i = 0; i < 4; ++i)
			towers[i] = 1;

		units = new bool[UnitConfig.ENEMY_COUNT];
	}

	/// <summary>
	/// Defaults are set first, so a shorter stored list leaves the trailing entries at level 1 or
	/// false; a longer one throws an index error.
	/// </summary>
	public EncyclopediaData(string jsonStr)
	{
		towers = new int[4];
		for(int i = 0; i < 4; ++i)
			towers[i] = 1;
		units = new bool[UnitConfig.ENEMY_COUNT];
		
		var dict = Json.Deserialize(jsonStr) as Dictionary<string, object>;
		
		var encounters = dict["units"] as List<object>;
		for(int i = 0; i < encounters.Count; ++i)
		{
			units[i] = (bool)encounters[i];
		}
		
		var levels = dict["towers"] as List<object>;
		for(int i = 0; i < levels.Count; ++i)
		{
			towers[i] = (int)(long)levels[i];
		}
	}

	public override string ToString ()
	{
		var dict = new Dictionary<string, object>();
		
		var encounters = new List<bool>();
		dict.Add("units", encounters);
		foreach(var t in units)
		{
			encounters.Add(t);
		}
		
		var levels = new List<int>();
		dict.Add("towers", levels);
		foreach(var t in towers)
		{
			levels.Add(t);
		}
		
		return Json.Serialize(dict);
	}

	public Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>();
		
		var encounters = new List<bool>();
		dict.Add("units", encounters);
		foreach(var t in units)
		{
			encounters.Add(t);
		}
		
		var levels = new List<int>();
		dict.Add("towers", levels);
		foreach(var t in towers)
		{
			levels.Add(t);
		}
		
		return dict;
	}

	/// <summary>
	/// Tower levels must be boxed as long, as MiniJSON parsing returns them, so the int values from
	/// ToDictionary need a JSON round trip before they reach this method.
	/// </summary>
	public void SetDictionary (Dictionary<string, object> data)
	{
		towers = new int[4];
		for(int i = 0; i < 4; ++i)
			towers[i] = 1;
		units = new bool[UnitConfig.ENEMY_COUNT];

		var encounters = data["units"] as List<object>;
		for(int i = 0; i < encounters.Count; ++i)
		{
			units[i] = (bool)encounters[i];
		}
		
		var levels = data["towers"] as List<object>;
		for(int i = 0; i < levels.Count; ++i)
		{
			towers[i] = (int)(long)levels[i];
		}
	}
}
