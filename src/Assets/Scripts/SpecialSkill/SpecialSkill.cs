/*
 * The base class for skills. It holds the name, level, cost and the current level's config entry.
 * SetLevel stores the level, then calls the subclass's UpdateLevel to load that level's values.
 * Start and Update are empty virtual hooks for subclasses.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialSkill : MonoBehaviour {	
	public ParticleSystem particleSystem;
	public string skillName;
	public int level;
	protected int cost;
	protected Dictionary<string,object> skillConfig;
	
	public virtual void Start ()
	{
	}
	
	public virtual void Update ()
	{
	}
	
	protected virtual void UpdateLevel ()
	{
		
	}
	
	public int GetLevel ()
	{
		return level;
	}
	
	
	public void SetLevel (int level)
	{
		this.level = level;
		// The level is stored first because subclass UpdateLevel methods read this.level.
		UpdateLevel ();
	}

	public int GetCost ()
	{
		return cost;
	}
	
	
	public void SetCost (int cost)
	{
		this.cost = cost;
	}
}
